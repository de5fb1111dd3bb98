/*
 * Spawns a random car prefab at a random spawn point, parented under this object, then waits a
 * random time between minTime and maxTime before the next one.
 */
using UnityEngine;

public class TrafficController : MonoBehaviour {

    public float minTime;
    public float maxTime;

    public GameObject[] cars;
    public Transform[] spawnPoints;

    private float _nextSpawnTime;

    private void Start()
    {
        SetNextSpawnTime();
    }

	void Update () {
	    if(Time.time >= _nextSpawnTime)
        {
            SpawnCar();
            SetNextSpawnTime();
        }
	}

    private void SpawnCar()
    {
        // The integer Random.Range excludes its upper bound, so each picked index stays inside its
        // array.
        var carPrefab = cars[Random.Range(0, cars.Length)];
        var spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
        var car = Instantiate(carPrefab, spawnPoint.position, spawnPoint.rotation) as GameObject;
        car.transform.SetParent(this.transform);
    }

    private void SetNextSpawnTime()
    {
        _nextSpawnTime = Time.time + Random.Range(minTime, maxTime);
    }
}
