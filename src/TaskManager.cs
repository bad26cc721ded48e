/*
 * Lets any code start a coroutine on TaskManager.Instance through a static call.
 */
using System.Collections;
using UnityEngine;

public class TaskManager : SingletonMonoBehaviour<TaskManager>
{
	public static new Coroutine StartCoroutine(IEnumerator routine)
	{
		return ((MonoBehaviour)Instance).StartCoroutine(routine);
	}
}
