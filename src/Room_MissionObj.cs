/*
 * Mission objective room that turns on its room audio once RoomBase.Start has run. Its pioneer
 * overrides only call the base.
 */
using UnityEngine;

public class Room_MissionObj : RoomBase
{
    protected override void OnPioneerEntered(PioneerBase pioneer)
    {
        base.OnPioneerEntered(pioneer);

    }

    protected override void OnPioneerLeft(PioneerBase pioneer)
    {
        base.OnPioneerLeft(pioneer);

    }

    protected override void Start()
    {

        base.Start();
        RoomAudio.SetRoomAudioActive(true);
    }
}
