/*
 * Supplies shared materials for nation and overlay states, along with the rocket, interceptor and
 * attack-ring objects. The neutral and busy nation materials depend on the alliance, and the
 * rocket objects depend on the weapon type.
 */
using UnityEngine;

public interface IGraphicsManager {
    Material NationNeutral (Models.AllianceModel alliance);

    Material NationDestroy { get; }

    Material NationBusy (Models.AllianceModel alliance);

    Material OverlayHighlight { get; }

    Material OverlayDestroyed { get; }

    Material OverlayCobalt { get; }

    Material OverlayDirty { get; }

    Material OverlayBurned { get; }

    Transform IntroRocket { get; }

    GameObject InterceptRocket { get; }

    GameObject AdvancedInterceptRocket { get; }

    GameObject BasicRocket (Weapon.WeaponType rocketType);

    GameObject AdvancedRocket (Weapon.WeaponType rocketType);

    /// <summary>
    /// Unlike the other two rocket getters, this one takes a plain integer type instead of a weapon
    /// type.
    /// </summary>
    GameObject DummyRocket (int rocketType);

    GameObject AttackRings { get; }
}
