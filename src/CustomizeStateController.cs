/*
 * State controller for the customize screen; its touch handler returns false for every touch.
 */
using LORVIVIO.EventBus;
using LORVIVIO.Input;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.StateManagement.States;
using LORVIVIO.UI;
using UnityEngine;

public class CustomizeStateController :StateControllerBehaviour, TouchController
{    
	public bool HandleTouch(TouchWrapper touch)
	{
		return false;
	}
}
