// Stand-in for the AdvancedInspector editor extension: its attributes hold their arguments; no inspector is drawn.
using System;

namespace AdvancedInspector {
  public enum InspectorLevel { Basic, Advanced }
  public enum HelpType { Info, Warning, Error, Information = Info }
  public enum HelpPosition { Top }
  public enum TextFieldType { Tag }

  public interface IInspectorRunning {
  }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
  public sealed class AdvancedInspectorAttribute : Attribute {
    public readonly bool showScript;
    public AdvancedInspectorAttribute(bool showScript = true) { this.showScript = showScript; }
  }

  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public sealed class InspectAttribute : Attribute {
    public readonly InspectorLevel level;
    public readonly string condition;
    public int Priority { get; set; }
    public InspectAttribute(InspectorLevel level = InspectorLevel.Basic) { this.level = level; }
    public InspectAttribute(string condition) { this.condition = condition; }
  }

  [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
  public sealed class HelpAttribute : Attribute {
    public readonly HelpType type;
    public readonly HelpPosition position;
    public readonly string message;
    public HelpAttribute(string message) : this(HelpType.Info, message) { }
    public HelpAttribute(HelpType type, string message) : this(type, HelpPosition.Top, message) { }
    public HelpAttribute(HelpType type, HelpPosition position, string message) {
      this.type = type;
      this.position = position;
      this.message = message;
    }
  }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class TabAttribute : Attribute {
    public readonly object tab;
    public TabAttribute(object tab) { this.tab = tab; }
  }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class GroupAttribute : Attribute {
    public readonly string name;
    public GroupAttribute(string name) { this.name = name; }
  }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class ExpandableAttribute : Attribute {
    public bool AlwaysExpanded { get; set; }
  }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class CollectionAttribute : Attribute {
    public bool AlwaysExpanded { get; set; }
  }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class DisplayAsParentAttribute : Attribute {
    public readonly bool hideParent;
    public DisplayAsParentAttribute(bool hideParent = true) { this.hideParent = hideParent; }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public sealed class CreateDerivedAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public sealed class ReadOnlyAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class DescriptorAttribute : Attribute {
    public string Name { get; set; }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public sealed class TextFieldAttribute : Attribute {
    public readonly TextFieldType type;
    public TextFieldAttribute(TextFieldType type) { this.type = type; }
  }
}
