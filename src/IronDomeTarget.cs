/*
 * Serializable pairing of a scene Transform with an integer health, saved as health, position and
 * rotation.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class IronDomeTarget : ISaveLoad {

    public Transform theTransform { get; set; }

    public int theHealth { get; set; }

    public IronDomeTarget() {

    }

    /// <summary>
    /// Builds and returns a new instance on a fresh GameObject that carries the saved pose. The
    /// instance Load is called on stays unchanged, and each call adds one GameObject to the scene.
    /// </summary>
    public object Load(SerializationInfo info) {
        var newIDom = new IronDomeTarget();

	    var go = new GameObject();

        newIDom.theTransform = go.transform;
        newIDom.theTransform.rotation = (Quaternion)info.GetValue("rotation", typeof (Quaternion));
        newIDom.theTransform.position = (Vector3)info.GetValue("position", typeof (Vector3));
        newIDom.theHealth = (int)info.GetValue("theHealth", typeof (int));
        return newIDom;
    }

    /// <summary>
    /// theTransform must be set, because its position and rotation are read directly.
    /// </summary>
    public void Save(SerializationInfo info) {
        info.AddValue("theHealth",theHealth);
        info.AddValue("position", theTransform.position);
        info.AddValue("rotation", theTransform.rotation);
    }

}
