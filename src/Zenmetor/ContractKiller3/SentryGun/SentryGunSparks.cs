/*
 * Shows spark effects at child transforms that have a given name. Start places one randomly chosen
 * prototype, inactive, under each matching mount. EnableEffects runs a coroutine that turns the
 * instances on one by one across the given time and then calls the callback. DisableEffects stops
 * that coroutine and hides every instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.SentryGun
{
public class SentryGunSparks : MonoBehaviour
{
	public GameObject[] EffectPrototypes;
	public string MountPointName="fxMount";
	
	private List<GameObject> _effectInstances;
	
	private void Start()
	{
		// GetComponentsInChildren includes this object's own transform, so the object itself is a
		// mount if its name matches.
		List<Transform> mountPoints=new List<Transform>(GetComponentsInChildren<Transform>());
		mountPoints=mountPoints.FindAll(t=>t.name.Equals(MountPointName));
		
		_effectInstances=new List<GameObject>(mountPoints.Count);
		
		for(var i=0; i<mountPoints.Count; i++)
		{
			var prototype=EffectPrototypes[UnityEngine.Random.Range(0, EffectPrototypes.Length)];
			var instance=Instantiate(prototype) as GameObject;
			
			instance.transform.parent=mountPoints[i];
			instance.transform.localPosition=Vector3.zero;
			instance.transform.localRotation=Quaternion.identity;
			instance.SetActive(false);
			
			_effectInstances.Add(instance);
		}
	}
	
	public bool effectsEnabled
	{
		get;
		private set;
	}
	
	public void EnableEffects(float time, Action onComplete)
	{
		effectsEnabled=true;
		StartCoroutine(WorkerCoroutine(time, onComplete));
	}
	
	public void DisableEffects()
	{
		// Stopping the coroutine first also means its completion callback is not called.
		StopAllCoroutines();
		foreach(var instance in _effectInstances)
		{
			instance.SetActive(false);
		}
		
		effectsEnabled=false;
	}
	
	private IEnumerator WorkerCoroutine(float time, Action onComplete)
	{
		var startTime=Time.time;
		
		var startCount=0f;
		// Spreads the activations over the time. Example: 3 s with 4 instances turns one on every
		// 0.75 s.
		var interval=time/(_effectInstances.Count-startCount);
		
		var i=0;
		
		for(i=0; i<startCount; i++)
		{
			// Simulate with restart set resets the particle system before the object is shown.
			_effectInstances[i].GetComponent<ParticleSystem>().Simulate(0, true, true);
			_effectInstances[i].SetActive(true);
		}
		
		// The loop keeps waiting until the full time has passed even after every instance is on,
		// and only then calls the callback.
		while(Time.time-startTime < time)
		{
			if(i<_effectInstances.Count)
			{
				_effectInstances[i].GetComponent<ParticleSystem>().Simulate(0, true, true);
				_effectInstances[i++].SetActive(true);
			}
				yield return new WaitForSeconds(interval);
		}
		
		if(onComplete!=null)
		{
			onComplete();
		}
	}	
}
}
