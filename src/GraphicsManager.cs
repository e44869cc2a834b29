/*
 * Hands out materials and prefabs assigned in the inspector through IGraphicsManager; the first
 * instance to wake becomes Instance. Several lookups index arrays by enum value, so each array's
 * order must follow its enum.
 */
using UnityEngine;
using Models;

public class GraphicsManager : MonoBehaviour,IGraphicsManager
{
    private static GraphicsManager _instance;
    public Material _nationDestroy;
    public Material _overlayHighlight;
    public Material _overlayDestroyed;
    public Material _overlayCobalt;
    public Material _overlayDirty;
    public Material _overlayBurned;
    public Material[] neutralMaterials;
    public Material[] busyMaterials;
    public Transform _introrock;
    public GameObject _interceptrocket;
	public GameObject _advancedinterceptrocket;
    public GameObject[] basicrockets;
    public GameObject[] advancedrockets;
    public GameObject[] dummyrockets;
    public GameObject[] missiles;
    public GameObject _attackRings;

    public GameObject attackWarningParticle;


    void Awake(){

        if (_instance == null) {
            _instance = this;
        }
    }

    public static GraphicsManager Instance {
        get { return _instance; }
    }

    public Material NationNeutral(AllianceModel alliance) {
		// Indexed by the numeric value of alliance.Name; a null alliance gets element 0, the same
		// material as any alliance whose value is 0.
		if (alliance != null)
        	return neutralMaterials[(int)alliance.Name];
		else
			return neutralMaterials[0];
    }
	
	public Material NationDestroy {
        get { return _nationDestroy; }
    }

    public Material NationBusy(AllianceModel alliance) {
		// Same indexing as NationNeutral, over busyMaterials.
		if (alliance != null)
        	return busyMaterials[(int)alliance.Name];
		else
			return busyMaterials[0];
    }

    public Material OverlayHighlight {
        get { return _overlayHighlight; }
    }
    public Material OverlayDestroyed {
        get { return _overlayDestroyed; }
    }
    public Material OverlayCobalt {
        get { return _overlayCobalt; }
    }
    public Material OverlayDirty {
        get { return _overlayDirty; }
    }
    public Material OverlayBurned {
        get { return _overlayBurned; }
    }

    public Transform IntroRocket {
        get { return _introrock; }
    }
    public GameObject InterceptRocket {
        get { return _interceptrocket; }
    }
	public GameObject AdvancedInterceptRocket {
		get { return _advancedinterceptrocket; }
	}

    public GameObject BasicRocket(Weapon.WeaponType rocketType) {
        // Indexed by the numeric weapon type, as is advancedrockets below, so each array needs a
        // slot up to the highest type requested.
        return basicrockets[(int)rocketType];
    }
    public GameObject AdvancedRocket(Weapon.WeaponType rocketType) {
        return advancedrockets[(int)rocketType];
    }
    /// <summary>
    /// Takes a raw index, not a weapon type.
    /// </summary>
    public GameObject DummyRocket(int rocketType) {
        return dummyrockets[rocketType];
    }

    public GameObject Missile(Weapon.WeaponType missileType) {
		switch(missileType) {
			case Weapon.WeaponType.TRIDENTMISSILE:
				return missiles[0];
			case Weapon.WeaponType.SILOMISSILE:
				return missiles[1];
			case Weapon.WeaponType.ARSENALMISSILE:
				return missiles[2];
            // Any other weapon type gets the trident prefab, element 0.
            default :
                return missiles[0];
		}
    }
    public GameObject AttackRings {
        get { return _attackRings; }
    }
}
