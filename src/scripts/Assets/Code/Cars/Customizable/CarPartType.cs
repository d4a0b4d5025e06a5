/*
 * Abstract asset describing a kind of car part. It holds the part's title and the selection tab it
 * is listed under, which defaults to Accessories. Subclasses decide whether the part can be
 * removed.
 */
using AdvancedInspector;
using Assets.Code.data.items;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
    public abstract class CarPartType : ScriptableObject {
        [SerializeField, Help(HelpType.Info, "Which tab type is shown in")] CarPartSelectionTab _selectionTab = CarPartSelectionTab.Accessories;

        [SerializeField, Help(HelpType.Info, "Shown on customization screen separators"), NotNull] string _partTitle;

        public abstract bool removable { get; }

        public string partTitle => _partTitle;
        public CarPartSelectionTab selectionTab => _selectionTab;
    }
}
