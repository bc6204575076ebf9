using UnityEngine;

/// <summary>
/// The charge settings panel; the creator finds it, but none of its members are called.
/// </summary>
public class zenvevo_ChargeSettings : MonoBehaviour
{
}
