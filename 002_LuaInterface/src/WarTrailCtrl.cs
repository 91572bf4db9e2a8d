/*
 * Holds a WeaponTrail reference and defines no behaviour.
 */
using UnityEngine;

public class WarTrailCtrl : MonoBehaviour
{
    public WeaponTrail m_WeaponTrail;

}
