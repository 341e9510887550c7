/*
 * A RoomBase that always turns room audio on at start; its enter and leave hooks only call the
 * base ones.
 */
using UnityEngine;

public class Room_IceGen : RoomBase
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
