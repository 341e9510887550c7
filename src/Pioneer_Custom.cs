/*
 * Adds the inspector-set role list to the inherited Roles collection when the settler starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pioneer_Custom : PioneerBase
{
    [SerializeField] private List<PioneerRole> CustomRoles;

    void Start()
    {
        foreach (var role in CustomRoles)
        {
            Roles.Add(role);
        }
    }
}
