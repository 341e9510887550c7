/*
 * Mine room whose enter and leave overrides only call RoomBase.
 */
using UnityEngine;

public class Room_Mine : RoomBase
{
    protected override void OnPioneerEntered(PioneerBase pioneer)
    {
        base.OnPioneerEntered(pioneer);
    }

    protected override void OnPioneerLeft(PioneerBase pioneer)
    {
        base.OnPioneerLeft(pioneer);
    }
}
