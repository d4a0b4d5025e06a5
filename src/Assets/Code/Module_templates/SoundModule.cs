/*
 * Asset, created from the Build menu, holding the optional sounds for menu screens and reward
 * events. Each serialized field is exposed through a property that wraps it in an Option with
 * F.opt, so callers check for an assigned sound instead of reading the field directly.
 */
using System.Runtime.CompilerServices;
using Assets.modules.module_sounds;
using Assets.Code.Utils;
using AdvancedInspector;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

[CreateAssetMenu(menuName = "Build/Sound module")]
[AdvancedInspector(true)]
public class SoundModule : ScriptableObject
{
    public float startSoundDelay = 0f;
    /// <summary>
    /// FormerlySerializedAs makes values saved under the old public names load into these renamed
    /// private fields.
    /// </summary>
    [SerializeField, FormerlySerializedAs("startScreenSound")] SoundInfo _startScreenSound;
    [SerializeField, FormerlySerializedAs("carScreenSound")] SoundInfo _carScreenSound;
    [SerializeField, FormerlySerializedAs("levelScreenSound")] SoundInfo _levelScreenSound;
    [SerializeField, FormerlySerializedAs("levelSelectedSound")] SoundInfo _levelSelectedSound;
    [SerializeField, FormerlySerializedAs("boxShownSound")] SoundInfo _boxShownSound;
    [SerializeField, FormerlySerializedAs("wonCoinsSound")] SoundInfo _wonCoinsSound;
    [SerializeField, FormerlySerializedAs("wonCarSound")] SoundInfo _wonCarSound;
    [SerializeField, FormerlySerializedAs("finishedAllLevels")] SoundInfo _finishedAllLevels;
    [SerializeField, FormerlySerializedAs("watchAdToGetMoreCoins")] SoundInfo _watchAdToGetMoreCoins;
    /// <summary>
    /// Two former names are listed, so data saved under either older name loads into this field.
    /// </summary>
    [SerializeField, FormerlySerializedAs("coinsCountedSound"), FormerlySerializedAs("getBackForMoreCoinsSound")] 
    SoundInfo _getBackForMoreCoinsSound;
    
    public Option<SoundInfo> startScreenSound => F.opt(_startScreenSound);
    public Option<SoundInfo> carScreenSound => F.opt(_carScreenSound);
    public Option<SoundInfo> levelScreenSound => F.opt(_levelScreenSound);
    public Option<SoundInfo> levelSelectedSound => F.opt(_levelSelectedSound);
    public Option<SoundInfo> boxShownSound => F.opt(_boxShownSound);
    public Option<SoundInfo> wonCoinsSound => F.opt(_wonCoinsSound);
    public Option<SoundInfo> wonCarSound => F.opt(_wonCarSound);
    public Option<SoundInfo> finishedAllLevels => F.opt(_finishedAllLevels);
    public Option<SoundInfo> watchAdToGetMoreCoins => F.opt(_watchAdToGetMoreCoins);
    public Option<SoundInfo> getBackForMoreCoinsSound => F.opt(_getBackForMoreCoinsSound);
}
