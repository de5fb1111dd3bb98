/*
 * Moves the car along its local x axis at a random speed between minSpeed and maxSpeed, destroying
 * it after 15 / speed seconds, about 15 units.
 */
using UnityEngine;

namespace drataVio.town
{
    public class CarController : MonoBehaviour
    {
        public float minSpeed;
        public float maxSpeed;

        private float _speed;

        private void Start()
        {
            _speed = Random.Range(minSpeed, maxSpeed);
            Destroy(this.gameObject, 15 / _speed);
        }

        private void Update()
        {
            this.transform.Translate(Vector3.right * _speed * Time.deltaTime);
        }
    }
}
