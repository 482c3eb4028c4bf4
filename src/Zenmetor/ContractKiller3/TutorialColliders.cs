/*
 * Turns colliders off for a tutorial stretch and puts them back later. Disable works either under
 * a given object or across the whole scene, skipping objects that carry a CheatsElement. It
 * records each collider's enabled flag, turns it off, and returns the records as an opaque token.
 * Restore takes that token and reapplies each recorded flag.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    static public class TutorialColliders
    {
        public struct Record
        {
            public Collider _collider;
            public bool _enabled;
        }

        static public object Disable(GameObject parentObject)
        {
            return DisableObjects(CollidersUnder(parentObject));
        }

        static public object Disable()
        {
            return DisableObjects(AllColliders());
        }

        static private IEnumerable<Collider> AllColliders()
        {
            // FindObjectsOfType finds only active objects, so colliders on inactive objects are
            // neither recorded nor changed.
            Object[] colliderObjects = Object.FindObjectsOfType(typeof(Collider));
            foreach (Object colliderObject in colliderObjects)
            {
                Collider collider = colliderObject as Collider;
                if (collider.gameObject.GetComponent<CheatsElement>() != null)
                {
                    continue;
                }
                yield return collider;
            }
        }

        static private IEnumerable<Collider> CollidersUnder(GameObject gameObject)
        {
            // By default GetComponentsInChildren skips inactive children, including their
            // colliders.
            return gameObject.GetComponentsInChildren<Collider>();
        }

        static private object DisableObjects(IEnumerable<Collider> colliders)
        {
            List<Record> records = new List<Record>();
            foreach (Collider collider in colliders)
            {
                // The prior state is stored so that colliders already off stay off after Restore.
                records.Add(new Record() { _collider = collider, _enabled = collider.enabled });
                collider.enabled = false;
            }
            return records;
        }

        static public void Restore(object recordsObject)
        {
            // The token must be the list that Disable returned; any other object casts to null and
            // the loop throws.
            List<Record> records = recordsObject as List<Record>;
            foreach (Record record in records)
            {
                // Unity's == treats destroyed colliders as null, so colliders destroyed since
                // Disable are skipped.
                if (record._collider != null)
                {
                    record._collider.enabled = record._enabled;
                }
            }
        }
    }
}
