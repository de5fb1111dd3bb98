/*
 * Keeps the completed counts of unit battle and defense queues current between server updates. On
 * each Town change it matches queued entries to trackers by unit type, creating, updating or
 * dropping them; each tracker owns a timer that ticks once per unit, recomputes completed from
 * elapsed server time and raises a Town change. Subscription happens in the constructor, so only
 * changes fired after construction are seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using drataVio;
using drataVio.core;

namespace drataVio.models.manager
{
    public sealed class NextModelManager
    {
        private readonly List<UnitNextEntry> _unitNextEntries =
            new List<UnitNextEntry>();
        
        public NextModelManager()
        {
            ChangeEventSource<Town>.Changed += OnTownChanged;
        }

        /// <summary>
        /// Only "unitBattle" and "unitDefense" entries are tracked, one tracker per unit type; a
        /// later entry of the same type updates the existing tracker.
        /// </summary>
        private void OnTownChanged(object sender, ChangedArgs<Town> e)
        {
            foreach (var entry in e.Now.next.Values) {
            	var value = entry; //iterator variable for closure...
            	if (value.clazz == "unitBattle" || value.clazz =="unitDefense") {

                    UnitNextEntry foundEntry = _unitNextEntries.FirstOrDefault(elem => elem.model.type == value.type);
                    if(foundEntry == null) {
                        _unitNextEntries.Add(new UnitNextEntry(value));
                    }
                    else {
                        foundEntry.UpdateModel(value);
                    }
                }
            }
                       
            // Iterates a copy because trackers are removed inside the loop; a tracker whose model
            // is no longer among the new next values has its timer deregistered first.
            var removables = _unitNextEntries.ToArray();
            foreach (var entry in removables) {
                if (!e.Now.next.ContainsValue(entry.model)) {
                    entry.Deregister();
                    _unitNextEntries.Remove(entry);
                }
            }
        }

        private sealed class UnitNextEntry
        {
            private TimerController.Timer _unitTimer;

            public UnitNextEntry(Town.NextEntry model)
            {
                this.model = model;
                
                // Splits the queue duration evenly across units: 600 seconds for 10 units gives 60
                // seconds, passed as the timer interval along with dtEnd.
                var totalSeconds = model.dtEnd.Subtract(model.dtStart).TotalSeconds;
                var secondsPerUnit = totalSeconds / model.num;
                _unitTimer = TimerController.RegisterTimer(model.dtEnd, OnUnitFinish, (int)secondsPerUnit);
                
                AdjustModelByPassedTime();
            }

            public Town.NextEntry model { get; private set; }

            private void OnUnitFinish(double totalSecondsTillEnd)
            {
                AdjustModelByPassedTime();
                // Re-announces Models.town after completed changes so listeners can redraw the
                // progress.
                ChangeEventSource<Town>.MaybeFireChanged(null, Models.town, this);
            }

            public void Deregister()
            {
                // The null check makes repeated calls harmless.
                if (_unitTimer != null) {
                    TimerController.DeregisterTimer(_unitTimer);
                    _unitTimer = null;
                }
            }

            public void UpdateModel(Town.NextEntry model)
            {
                // The timer is rebuilt only when dtEnd or num changes, since those set its end and
                // interval; otherwise the running timer is kept.
                if (model.dtEnd != this.model.dtEnd || model.num != this.model.num) {
                    Deregister();
                    _unitTimer = TimerController.RegisterTimer(model.dtEnd, OnUnitFinish, (int)(model.dtEnd.Subtract(model.dtStart).TotalSeconds / model.num));
                }
                this.model = model;
                AdjustModelByPassedTime();
            }

            private void AdjustModelByPassedTime()
            {
                var ts = model.dtEnd.Subtract(model.dtStart).TotalSeconds;
                var tsPassed = App.ServerNow.Subtract(model.dtStart).TotalSeconds;

                // Completed units are the elapsed fraction times num, truncated and capped at num:
                // 150 of 600 seconds with 10 units gives 2, and any time past dtEnd gives 10.
                model.completed = (int)Math.Min(model.num, (model.num * (tsPassed / ts)));
            }
        }
    }
}
