/*
 * Finds the first object named BP_Buff in this hierarchy, this object included, and in each
 * LateUpdate, after animation has posed it, zeroes its local X and Z while keeping Y.
 */
using UnityEngine;

public class FixingBP_Buff : MonoBehaviour {
    private Transform BP_Buff = null;
        // Use this for initialization
	void Start ()
    {
        Transform[] trans = GetComponentsInChildren<Transform>();
        foreach (var item in trans)
        {
            if (item.name == "BP_Buff")
            {
                BP_Buff = item;
                return;
            }
        }
	}
	
	// Update is called once per frame
	void LateUpdate ()
    {
        if (null != BP_Buff)
            BP_Buff.localPosition = new Vector3(0, BP_Buff.localPosition.y, 0);
	}
}
