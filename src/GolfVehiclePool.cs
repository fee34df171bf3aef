/*
 * Spawns one vehicle per inspector setting when a course set starts or the menu becomes ready,
 * configures each from its setting, starts them on their paths, then keeps the synchronised ones
 * in step. Vehicles are created one per frame and parented under this object, then started one per
 * frame. LTSpline's DISTANCE_COUNT and SUBLINE_COUNT are lowered only while the vehicles are
 * created and started, and are restored afterwards. After that the coroutine polls every half
 * second forever, restarting every needsSyncControl vehicle together once all of them report
 * hasFinishedLoop.
 */
using UnityEngine;
using System.Collections;
using System;
using EvbeDex;

public class GolfVehiclePool : MonoBehaviour {
    [Serializable]
    public class GolfVehicleSetting {
        public GameObject vehiclePrefab;
        public Material vehicleMaterial;
        public LeanTweenPath vehiclePath;
        public float waitTime;
        public bool needsSyncControl;

        public LeanTweenType tweenType = LeanTweenType.easeInOutQuad;
        [Range(0, 10)]
        public float speedModifier = 1;
        public float scaleModifier = 1;
    }

    public GolfVehicleSetting[] vehicleSettings;

    private GolfVehicle[] instantiatedVehicles;

    void Start() {
        instantiatedVehicles = new GolfVehicle[vehicleSettings.Length];
        CourseSet.StartCourseSetSignal.Dispatched += OnStartCourseSet;
        GolfatchuMenu.MenuReady.Dispatched += OnStartCourseSet;
    }

    void OnStartCourseSet() {
        StartCoroutine(InstantiateAndControlVehicles());
    }

    IEnumerator InstantiateAndControlVehicles() {

        int origDistanceCount = LTSpline.DISTANCE_COUNT;
        int origSublineCount = LTSpline.SUBLINE_COUNT;
        LTSpline.DISTANCE_COUNT = 2;
        LTSpline.SUBLINE_COUNT = 8;

        for (int i = 0; i < vehicleSettings.Length; i++) {
            // Spawned at y = -5; a GolfVehicle is taken from the prefab's children, or added to
            // the root if none exists.
            var newCarGO = Instantiate(vehicleSettings[i].vehiclePrefab, new Vector3(0, -5, 0), Quaternion.identity);
            var newCar = newCarGO.GetComponentInChildren<GolfVehicle>();
            if (newCar == null) {
                newCar = newCarGO.AddComponent<GolfVehicle>();
            }
            instantiatedVehicles[i] = newCar;
            newCar.pathToFollow = vehicleSettings[i].vehiclePath;
            newCar.tweenType = vehicleSettings[i].tweenType;
            newCar.waitTime = vehicleSettings[i].waitTime;
            newCar.speedModifier = vehicleSettings[i].speedModifier;
            newCar.transform.localScale *= vehicleSettings[i].scaleModifier;
            newCar.needsSyncControl = vehicleSettings[i].needsSyncControl;

            if (vehicleSettings[i].vehicleMaterial != null) {
                // Only the first Renderer found under the vehicle receives the override material.
                newCar.GetComponentInChildren<Renderer>().material = vehicleSettings[i].vehicleMaterial;
            }
            instantiatedVehicles[i].transform.SetParent(transform);
            yield return null;
        }

        yield return null;
        for (int i = 0; i < vehicleSettings.Length; i++) {
            instantiatedVehicles[i].StartOnPath();
            yield return null;
        }

        LTSpline.SUBLINE_COUNT = origSublineCount;
        LTSpline.DISTANCE_COUNT = origDistanceCount;

        WaitForSeconds wait = new WaitForSeconds(0.5f);
        // Example: with synced vehicles A (finished) and B (still looping) nothing restarts; when
        // B finishes too, both restart on the same tick. Vehicles without needsSyncControl are
        // neither waited on nor restarted.
        while (true) {
            bool timeForRestart = true;
            for (int i=0; i < instantiatedVehicles.Length; i++) {
                if (instantiatedVehicles[i].needsSyncControl && 
                    !instantiatedVehicles[i].hasFinishedLoop) {
                    timeForRestart = false;
                    break;
                }
            }
            if (timeForRestart) {
                for (int i=0; i < instantiatedVehicles.Length; i++) {
                    if (instantiatedVehicles[i].needsSyncControl) {
                        instantiatedVehicles[i].RestartVehicle();
                    }
                }
            }
            yield return wait;
        }
    }
    void OnDestroy() {
        CourseSet.StartCourseSetSignal.Dispatched -= OnStartCourseSet;
        GolfatchuMenu.MenuReady.Dispatched -= OnStartCourseSet;
    }
}
