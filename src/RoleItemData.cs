/*
 * A component carrying an index and a RoleTypes value.
 */
using UnityEngine;

public class RoleItemData : MonoBehaviour
{
public int index;
public RoleTypes RoleType;
}
