/*
 * Places objectsCount copies of TestObject as children of this object, in a grid that starts at
 * this object's position. The Unity callbacks are empty, so Prepare has to be called from
 * elsewhere.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GeometryStressTest : MonoBehaviour
    {
        public GameObject TestObject;
        public int        ColumnsCount;
        public float      Gap;

        public void Prepare(int objectsCount)
        {
            Vector3 pos = Vector3.zero;
            int counter = 0;
            for (int i = 0; i < objectsCount; ++i) 
            {
                SpawnTestObject(transform.position + pos);
                pos += new Vector3(0, 0, Gap);

                // Each column holds ColumnsCount objects stepped along z by Gap, then z resets and
                // x moves by Gap; e.g. ColumnsCount 2 and Gap 1 give offsets (0,0,0), (0,0,1),
                // (1,0,0), (1,0,1).
                if (++counter >= ColumnsCount)
                {
                    counter = 0;
                    pos = new Vector3(pos.x + Gap, 0, 0); 
                }
            }
        }

        void Awake()
        {
        }

        void Start()
        {
        }
	
        void Update()
        {
        }

        void SpawnTestObject(Vector3 pos)
        {
            GameObject go = Instantiate(TestObject, pos, Quaternion.Euler(270, 0, 0)) as GameObject;
            go.transform.parent = transform;
        }
    }
}
