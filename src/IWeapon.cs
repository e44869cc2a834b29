/*
 * Contract that requires only a Reset method on a weapon.
 */
using UnityEngine;

public interface IWeapon {
    void Reset ();
}
