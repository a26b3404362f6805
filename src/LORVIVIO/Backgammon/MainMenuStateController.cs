/*
 * Main-menu state controller. Awake, OnUpdate and OnDestroy only forward to the base class, Start
 * is empty and the touch handler returns false, so all behaviour comes from
 * StateControllerBehaviour.
 */
using LORVIVIO.EventBus;
using LORVIVIO.Input;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.StateManagement.States;
using UnityEngine;

namespace LORVIVIO.Backgammon
{
    public class MainMenuStateController : StateControllerBehaviour, TouchController
    {

        protected override void Awake()
        {
            base.Awake();
        }

		public override void OnUpdate()
		{
			base.OnUpdate();
		}

        void Start()
        {
            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public bool HandleTouch(TouchWrapper touch)
        {
            return false;
        }
    }
}
