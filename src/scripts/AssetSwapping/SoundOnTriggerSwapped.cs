/*
 * Plays a sound chosen at wake time from the level part's swap table the first time a collider on
 * the Body layer enters this object's 2D trigger.
 */
using System.Collections.Generic;
using Assets.Code;
using Assets.modules.module_sounds;
using UnityEngine;

namespace Code.AssetSwappers {
  public class SoundOnTriggerSwapped : SwapBaseSimple<WorldBindingLevelPart.SoundInfoArray, SoundInfo> {
    bool triggered;
    SoundInfo soundInfo;

    public void OnTriggerEnter2D(Collider2D collision) {
      // The flag is never reset, so the sound plays at most once per component instance.
      if (triggered) return;
      
      if (collision.gameObject.layer == (int) unity_setting_handles.Layers.Body) {
        triggered = true;
        soundInfo.play();
      }
    }

    protected override IDictionary<string, WorldBindingLevelPart.SoundInfoArray> extract(WorldBindingLevelPart lp) =>
      lp.assetSwapSoundInfo;
    protected override SoundInfo[] extract(WorldBindingLevelPart.SoundInfoArray arrayStruct) => arrayStruct.array;

    protected override void awake(SoundInfo element) {
      // If the base class logs an error instead of picking an element, this is never called and
      // soundInfo keeps its default value.
      soundInfo = element;
    }

    protected override string typeName => nameof(SoundOnTriggerSwapped);
  }
}
