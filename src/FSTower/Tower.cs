/*
 * A scene component that publishes itself as a static instance from Awake until OnDestroy, and
 * holds the camera, controller, transforms, renderers and materials the tower scene uses. Start
 * logs the end of the battle level load.
 */
using UnityEngine;

namespace FSTower
{
    public class Tower : MonoBehaviour
    {
        private static Tower _instance;
        public Camera towerCamera;
        public FSTowerController towerController;
        public Transform       worldTransform;
        public Transform       blocksHolder;
        public Transform		goBackground;
        public MeshRenderer mrAlphaMask;
        public MeshRenderer mrDemoBG;
				public MeshRenderer mrDragOverlay;
		public Material towerMatWAlpha;
		public Material towerMatNoAlpha;
		public Material towerMatSWAlpha;
		public Material towerMatSNoAlpha;

        public static Tower GetInstance()
        {
            return _instance;
        }

        void Awake()
        {
        	// Set in Awake so that other components can already use GetInstance in their Start.
        	_instance = this;
        }
        void Start()
        {
				Watchdog.Log("<color=#00ff00ff>------- End LoadLevel('Battles') -------</color>");    
        }

		void OnDestroy()
        {			
            _instance = null;
            Debug.Log("Tower is NULL");
        }
    }
}
