/*
 * Shows the user-class achievements in a scroller, with three progress bars for completed
 * achievements, stages and score. Enabling the page marks unread achievements as read when there
 * are any, and starts listening for user changes. The first change builds the list once. Every
 * change then refreshes the bars and the scroller. The list puts the user's own achievements
 * first, sorted by dtDone descending and then by acvID, and appends the user-class catalog
 * achievements the user has no record of.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using drataVio.core.actions;
using drataVio.models;
using prefabs.profile;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    public class AchievementsPage : Page
    {
        public AchievementScroller acvScroller;
        public Slider progressAcv;
        public Slider progressStages;
        public Slider progressScore;

        private bool _initialized;

        public override string GetTitle()
        {
            return Models.i18n.Get("achievements");
        }

        private void OnEnable()
        {
            // The read action runs only when the unread count is positive.
            if (Models.user.numUnreadAchievements > 0)
            {
                new MarkAchievementsRead().Run();
            }

            ChangeEventSource<User>.Changed += OnUserChanged;
        }

        private void OnDisable()
        {
            ChangeEventSource<User>.Changed -= OnUserChanged;
        }

        private void OnUserChanged(object sender, ChangedArgs<User> args)
        {
            if (!_initialized)
            {
                Init();
            }

            // Runs on every change after the one-time build, so the bars and the list follow the
            // latest user data.
            RefreshProgressSummary(Models.user.achievements);
            acvScroller.Refresh();
        }

        private void Init()
        {
            var acvSorted = new List<Constants.Achievement>();
            // The sorted IDs can include user records of any clazz, so each one is filtered here
            // to "user".
            foreach (int acvIndex in GetSortedAchievementIDs())
            {
                // An ID from the user's records that is missing from Models.con.achievements makes
                // this indexer throw.
                var achievement = Models.con.achievements[acvIndex];
                if (achievement.clazz != "user")
                {
                    continue;
                }

                acvSorted.Add(achievement);
            }

            acvScroller.SetData(acvSorted);

            _initialized = true;
        }

        /// <summary>
        /// Accumulates a count and its total. GetProgress returns a percentage, so 3 of 12 gives
        /// 25.
        /// </summary>
        private struct AcvProgress
        {
            public float value;
            public float total;

            public float GetProgress()
            {
                return value / total * 100f;
            }
        }

        private void RefreshProgressSummary(Dictionary<int, User.UserAchievement> userAchievements)
        {
            var acv = new AcvProgress();
            var stage = new AcvProgress();
            var score = new AcvProgress();

            foreach (var con in Models.con.achievements.Values)
            {
                if (con.clazz != "user")
                {
                    continue;
                }

                // Totals cover every user-class achievement. The score total uses the score of the
                // last stage index, so an achievement with 3 stages adds GetScore(2).
                acv.total++;
                stage.total += con.stages.Count;
                score.total += con.GetScore(con.stages.Count - 1);

                var userAchv = con.GetUserAchievement();
                // Achievements the user has no record of add to the totals only.
                if (userAchv == null)
                {
                    continue;
                }

                // A non-null dtDone counts the achievement as completed.
                if (userAchv.dtDone != null)
                {
                    acv.value++;
                }

                // Adds the user's reached stage number and the score for that stage.
                stage.value += userAchv.stage;
                score.value += con.GetScore(userAchv.stage);
            }

            progressAcv.value = acv.GetProgress();
            // The Text label is optional; a slider without a child Text only gets its value.
            var t = progressAcv.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.text = $"{Models.i18n.Get("acvAchievements")}: {acv.value} / {acv.total}";
            }

            progressStages.value = stage.GetProgress();
            t = progressStages.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.text = $"{Models.i18n.Get("acvStages")}: {stage.value} / {stage.total}";
            }

            progressScore.value = score.GetProgress();
            t = progressScore.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.text = $"{Models.i18n.Get("acvScore")}: {score.value} / {score.total}";
            }
        }

        [NotNull]
        private List<int> GetSortedAchievementIDs()
        {
            var sorted = Models.user.achievements.Values
                .OrderByDescending(e => e.dtDone)
                .ThenBy(e => e.acvID)
                .ThenBy(e => e.acvID)
                .Select(e => e.acvID)
                .ToList();

            // The remaining user-class catalog achievements follow in catalog enumeration order.
            var acv = Models.con.achievements.Values
                .Where(e => e.clazz == "user")
                .Where(e => !Models.user.achievements.ContainsKey(e.acvID))
                .Select(e => e.acvID);
            sorted.AddRange(acv);
            return sorted;
        }
    }
}
