/*
 * Groups unrelated static helpers: touch and pointer hit tests, compact time and number text,
 * sizing a GridLayoutGroup's RectTransform to its item count, and gunzipping bytes into UTF-8
 * text, which HttpSocketResponse uses. Models.i18n must be loaded before GetNaturalTime runs on
 * today's or yesterday's dates, and before ShortNum runs on magnitudes of 1000 or more.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using drataVio.models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GZipStream = Unity.IO.Compression.GZipStream;

namespace drataVio.core
{
    public static class Utilities
    {
        public static bool IsNonUIClick()
        {
            // True only for exactly one touch in its Ended phase, while nothing is selected and
            // the pointer is not over anything the raycast hits.
            return Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended &&
                   !EventSystem.current.currentSelectedGameObject && !IsPointerOverUIObject();
        }

        public static bool IsPointerOverUIObject()
        {
            var eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            var results = new List<RaycastResult>();
            // Raycasts at Input.mousePosition through all raycasters, so any hit counts.
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }

        /// <summary>
        /// Shows the two largest units. For example, 1 day 5 h 3 min gives 01d 05h, 3725 s gives
        /// 01h 02m and 65 s gives 01m 05s. From 100 days on only days are shown, and zero or
        /// negative spans give 00m 00s.
        /// </summary>
        public static string FormatTime(TimeSpan ts)
        {
            if (ts.TotalSeconds <= 0)
            {
                return "00m 00s";
            }

            if (ts.Days >= 100)
            {
                return string.Format("{0}d", ts.Days);
            }

            if (ts.Days >= 1)
            {
                return string.Format("{0:00}d {1:00}h", ts.Days, ts.Hours);
            }

            if (ts.Hours >= 1)
            {
                return string.Format("{0:00}h {1:00}m", ts.Hours, ts.Minutes);
            }

            return string.Format("{0:00}m {1:00}s", ts.Minutes, ts.Seconds);
        }

        public static string FormatTime(double seconds)
        {
            if (seconds <= 0)
            {
                return "00m 00s";
            }

            return FormatTime(TimeSpan.FromSeconds(seconds));
        }

        public static string GetNaturalTime(DateTime dt)
        {
            // Today and yesterday are compared against local DateTime.Today without converting dt,
            // and only these two get a localized word before the short time. Other dates use the
            // culture's g pattern.
            string dts = dt.ToString("t");
            if (dt.Date == DateTime.Today)
            {
                dts = Models.i18n.Get("today") + " " + dts;
            }
            else if (dt.Date == (DateTime.Today.Date - TimeSpan.FromDays(1)).Date)
            {
                dts = Models.i18n.Get("yesterday") + " " + dts;
            }
            else
            {
                dts = dt.ToString("g");
            }
            return dts;
        }

        public static string ShortNum(this int num, bool signed = false)
        {
            // Math.Abs throws OverflowException for int.MinValue.
            int abs = Math.Abs(num);
            if (abs < 1000)
            {
                // The plus sign appears only when signed is set and num is positive; negatives
                // already carry their sign from N0.
                return (signed ? num > 0 ? "+" : string.Empty : string.Empty) + num.ToString("N0");
            }

            double x = abs;
            string suffix;
            if (abs < 1000000)
            {
                x *= 0.001;
                suffix = Models.i18n.Get("shortNum_thousand");
            }
            else if (abs < 1000000000)
            {
                x *= 0.000001;
                suffix = Models.i18n.Get("shortNum_million");
            }
            else
            {
                x *= 0.000000001;
                suffix = Models.i18n.Get("shortNum_billion");
            }

            string numStr;
            // Truncates to three significant digits rather than rounding. For example, 1234567
            // scales to 1.234567 and floors to 1.23 with the million suffix, and 45678 gives 45.6
            // with the thousand suffix.
            if (x < 10)
            {
                numStr = string.Format("{0:F2}{1}", Math.Floor(x*100)*0.01, suffix);
            }
            else if (x < 100)
            {
                numStr = string.Format("{0:F1}{1}", Math.Floor(x*10)*0.1, suffix);
            }
            else
            {
                numStr = string.Format("{0:F0}{1}", Math.Floor(x), suffix);
            }

            // The sign is restored from num, since scaling used the absolute value.
            return (num < 0 ? "-" : signed ? "+" : string.Empty) + numStr;
        }

        /// <summary>
        /// The scrollable must be a GridLayoutGroup. Height is n cells plus n-1 gaps, so 3 cells of
        /// 100 with spacing 10 give 320. The y position is then set to minus half the height. An
        /// empty collection returns 0 and leaves the layout untouched.
        /// </summary>
        public static float UpdateScrollableHeight<T>(this LayoutGroup scrollable, ICollection<T> items)
        {
            if (items.Count == 0)
            {
                return 0;
            }
            var grid = scrollable as GridLayoutGroup;
            var contentHeight = items.Count*grid.cellSize.y + (items.Count - 1)*grid.spacing.y;

            var gameObjectsRectTransform = scrollable.gameObject.transform as RectTransform;
            gameObjectsRectTransform.sizeDelta = new Vector2(gameObjectsRectTransform.rect.width, contentHeight);
            gameObjectsRectTransform.anchoredPosition = new Vector2(gameObjectsRectTransform.anchoredPosition.x,
                -gameObjectsRectTransform.rect.height*0.5f);

            return contentHeight;
        }

        /// <summary>
        /// Width counterpart of UpdateScrollableHeight: the x position becomes plus half the width.
        /// It is called as a plain static method, not as an extension.
        /// </summary>
        public static float UpdateScrollableWidth<T>(LayoutGroup scrollable, ICollection<T> items)
        {
            if (items.Count == 0)
            {
                return 0;
            }
            var grid = scrollable as GridLayoutGroup;
            var contentWidth = items.Count*grid.cellSize.x + (items.Count - 1)*grid.spacing.x;

            var gameObjectsRectTransform = scrollable.gameObject.transform as RectTransform;
            gameObjectsRectTransform.sizeDelta = new Vector2(contentWidth, gameObjectsRectTransform.rect.height);
            gameObjectsRectTransform.anchoredPosition = new Vector2(gameObjectsRectTransform.rect.width*0.5f,
                gameObjectsRectTransform.anchoredPosition.y);

            return contentWidth;
        }

        public static void CopyTo(Stream src, Stream dest)
        {
            // Copies in 16 KB chunks until Read returns 0.
            var bytes = new byte[16384];
            var cnt = src.Read(bytes, 0, bytes.Length);
            while (cnt != 0)
            {
                dest.Write(bytes, 0, cnt);
                cnt = src.Read(bytes, 0, bytes.Length);
            }
        }

        public static string Unzip(byte[] bytes)
        {
            using (
                var gs = new GZipStream(new MemoryStream(bytes), Unity.IO.Compression.CompressionMode.Decompress))
            using (var mso = new MemoryStream(Math.Max(bytes.Length, 16384)))
            {
                CopyTo(gs, mso);
                return Encoding.UTF8.GetString(mso.ToArray());
            }
        }
    }
}
