/*
 * Keeps each TrainingUnit child of the single Navigation object in step with the town's training
 * data. Awake stores the latest instance in a static field, so Refresh can be called without a
 * reference. While the component is enabled, it listens for Town change events and passes each
 * unit the new entry for its type.
 */
using UnityEngine;
using drataVio.models;
using scene;
using scene.ui;

/// <summary>
/// Controller for Navigation.prefab
/// </summary>
namespace prefabs
{
    public class Navigation : MonoBehaviour
    {
        // =========================================================================
        //  STATIC FIELDS
        // =========================================================================
        public static Navigation instance;

        void Awake()
        {
            instance = this;
        }

        void OnEnable()
        {
            // Subscribing in OnEnable and unsubscribing in OnDisable keeps a disabled or destroyed
            // component off the static event's handler list.
            ChangeEventSource<Town>.Changed += OnTownChange;
        }

        void OnDisable()
        {
            ChangeEventSource<Town>.Changed -= OnTownChange;
        }

        public static void Refresh()
        {
            // Needs Awake to have run first. Every child is expected to carry a TrainingUnit,
            // because the GetComponent result is used without a check.
            foreach (Transform child in instance.transform)
            {
                var trainingUnit = child.GetComponent<TrainingUnit>();
                // Reads Models.town at call time and passes the same entry as both arguments,
                // whereas the change handler below passes null as the second.
                trainingUnit.Refresh(Models.town.training[trainingUnit.type], Models.town.training[trainingUnit.type]);
            }
        }

        private void OnTownChange(object sender, ChangedArgs<Town> args)
        {
            foreach (Transform child in transform)
            {
                var trainingUnit = child.GetComponent<TrainingUnit>();
                trainingUnit.Refresh(args.Now.training[trainingUnit.type], null);
            }
        }
    }
}
