/*
 * Creates the level select screen from a Unity component. createScreen wraps the component in an
 * Init object, which exposes the serialized panel and forwards the panel's level button clicks as
 * levelStart. Init reports the component's game object, offers no coins view, and its dispose
 * methods do nothing.
 */
using System;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.ScreenElements;
using Assets.modules.screen_controller;
using com.tinylabproductions.TLPLib.Data;
using com.tinylabproductions.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
    using com.tinylabproductions.TLPLib.Reactive;
    [AdvancedInspector.AdvancedInspector(true)]
    public class LevelSelectScreen : ScreenBehaviour {
        [SerializeField] protected LevelSelectPanelBase levelSelectPanel;

        public class Init : DefaultScreen, IDisposable, IUsableScreen<Assets.Code.Screens.enums.ScreensEnum>, GameUsableScreen, ScreensBinding.IWorldBoundedScreen {
            private readonly LevelSelectScreen backing;
            /// <summary>
            /// The panel is looked up on each access, so this follows whatever panel the component
            /// holds at that moment.
            /// </summary>
            public virtual Observable<LevelId> levelStart => backing.levelSelectPanel.levelButtonClick;
            public override GameObject gameObject => backing.gameObject;

            public LevelSelectPanelBase levelSelectPanel { get { return backing.levelSelectPanel; } }

            public virtual void Dispose() { }

            public Init(LevelSelectScreen backing) : base(Assets.Code.Screens.enums.ScreensEnum.LevelSelect, null) {
                this.backing = backing;
            }

            public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
            public void diposeWorldBoundedScreen() { }
        }

        /// <summary>
        /// All four arguments are ignored. Each call returns a new Init bound to this same
        /// component.
        /// </summary>
        public virtual Init createScreen(IObserver<ScreenEvent> eventStream, WorldModel world, Camera canvasCamera, IRxVal<ScreenPosition> mouse) {
            return new Init(this);
        }
    }
}
