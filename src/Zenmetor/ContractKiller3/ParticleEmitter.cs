/*
 * Wraps a ParticleSystem with its own emission turned off, so particles appear only through Emit.
 * Emit fires the public particle template, which callers fill in field by field. Awake records the
 * system's start size, lifetime and colour as the base values for the random size and lifetime
 * helpers.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    [AddComponentMenu("CK3/Effects/Particle Emitter")]
    public class ParticleEmitter : MonoBehaviour
    {
        public Vector3 axisOfRotation = new Vector3(1,1,1);
        public float sizeRange;
        public float lifetimeRange;
        public float particleLength;
        [NonSerialized]
        public ParticleSystem.Particle particle;

        private ParticleSystem _emitter;
        private float _minSize;
        private float _minLifetime;
        private Color32 _color;
        
        public void Emit()
        {
            _emitter.Emit(particle);
        }

        public float minSize { get { return _minSize; } }
        public float GetRndSize(float rnd01)
        {
            return _minSize + sizeRange * rnd01;
        }
        
        public float minLifetime { get { return _minLifetime; } }
        public float GetRndLifetime(float rnd01)
        {
            return _minLifetime + lifetimeRange * rnd01;
        }
        
        public Color32 color { get { return _color; } }

        protected virtual void Awake()
        {
            _emitter = particleSystem;
            _emitter.enableEmission = false; 
            _minSize = _emitter.startSize;
            _minLifetime = _emitter.startLifetime;          
            _color = (Color32) _emitter.startColor;

			// The particle struct is boxed so reflection can write its non-public axis-of-rotation
			// field, then unboxed back. Writing to the unboxed struct would change only a copy.
			var parcticleObj = (object)particle;
			var axisOfRotationField = typeof (ParticleSystem.Particle).GetField("m_AxisOfRotation", BindingFlags.Instance | BindingFlags.NonPublic);
			axisOfRotationField.SetValue(parcticleObj, axisOfRotation.normalized);
			particle = (ParticleSystem.Particle) parcticleObj;
        }
    }
}
