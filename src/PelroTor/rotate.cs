/*
 * Spins its object about the local Y axis by speed degrees every frame.
 */
using UnityEngine;


namespace PelroTor
{
    public class rotate : MonoBehaviour
    {

        public float speed;

        
        void Update () {

            transform.Rotate (new Vector3 (0, speed, 0));

        }



		void OnGUI () {

			
		}

     

    }
}
