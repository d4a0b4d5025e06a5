/*
 * Picks a random notification title and body from two serialized string lists, and falls back to
 * the caller's defaults when a pick fails.
 */
using System;
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Logger;
using com.tinylabproductions.TLPLib.validations;
using com.tinylabproductions.TLPGame.LocalNotifications;
using UnityEngine;

namespace Assets.Code.Daily {
    [Serializable]
    public class NotificationTextsLists {
        [SerializeField, NonEmpty] private List<string> titles, texts;

        public NotificationTexts randomLocalNotificationText(string defaultTitle, string defaultText) {
            try {
                // Title and text are drawn independently, so any title can pair with any text; an
                // empty list makes getOrThrow throw.
                var title = titles.random().getOrThrow($"{nameof(WorldBinding)}#{nameof(titles)} is empty!");
                var text = texts.random().getOrThrow($"{nameof(WorldBinding)}#{nameof(texts)} is empty!");
                return new NotificationTexts(title, text);
            }
            catch (Exception e) {
                // Any exception from either pick is logged, and the caller gets the defaults
                // instead of an error.
                Log.d.error(e);
                return new NotificationTexts(defaultTitle, defaultText);
            }
        }
    }
}
