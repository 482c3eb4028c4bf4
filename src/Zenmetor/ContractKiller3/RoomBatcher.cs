/*
 * Static-batches a room's geometry while keeping objects that carry AnimatedGeometry or
 * DestructibleCar out of the batch. Batch detaches each such object from its parent and saves the
 * parent in a static list, then runs StaticBatchingUtility.Combine on the room root. After that it
 * reattaches every saved object and clears the list. The list is shared static state, so one Batch
 * call must finish before the next starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class RoomBatcher
    {
        struct NonBatchableObject
        {
            public GameObject _gameObject;
            public Transform _parent;
        }

        /// <summary>
        /// Component types whose game objects are kept out of batching.
        /// </summary>
        private static Type[] IgnoredComponentTypes = new Type[] { typeof(AnimatedGeometry), typeof(DestructibleCar) };

        private static List<NonBatchableObject> _storedObjects = new List<NonBatchableObject>();

        public static void Batch(Room room)
        {
            ExtractNonBatchableObjects(room.gameObject);

            // Combine works on the hierarchy under the root, so objects moved to the scene root
            // are left out.
            StaticBatchingUtility.Combine(room.gameObject);

            ReturnStoredObjects();
            Cleanup();
        }

        private static void ExtractNonBatchableObjects(GameObject gameObject)
        {
            foreach (Type type in IgnoredComponentTypes)
            {
                ExtractNonBatchableObjects(gameObject, type);
            }
        }

        private static void ExtractNonBatchableObjects(GameObject gameObject, Type type)
        {
            // Finds every child holding the type; each holder's whole game object is detached.
            Component[] components = gameObject.GetComponentsInChildren(type);
            foreach (Component component in components)
            {
                ExtractNonBatchableObject(component.gameObject);
            }
        }

        private static void ExtractNonBatchableObject(GameObject gameObject)
        {
            // The parent is saved before detaching so ReturnStoredObject can put the object back.
            _storedObjects.Add(new NonBatchableObject()
            {
                _gameObject = gameObject,
                _parent = gameObject.transform.parent
            });
            gameObject.transform.parent = null;
        }

        private static void ReturnStoredObjects()
        {
            foreach (NonBatchableObject storedObject in _storedObjects)
            {
                ReturnStoredObject(storedObject);
            }
        }

        private static void ReturnStoredObject(NonBatchableObject storedObject)
        {
            storedObject._gameObject.transform.parent = storedObject._parent;
        }

        private static void Cleanup()
        {
            // Emptied so the next room starts with no stored objects.
            _storedObjects.Clear();
        }
    }
}
