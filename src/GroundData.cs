/*
 * Value type that bundles an integer type with two GameObject references, a main object and a
 * prop.
 */
using UnityEngine;

public struct GroundData {
    public int type;
    public GameObject gameObject;
    public GameObject prop;

    public GroundData(int type, GameObject gameObject, GameObject prop) {
        this.type = type;
        this.gameObject = gameObject;
        this.prop = prop;
    }
}
