/*
 * A RoomBase whose only addition is turning room audio on at start when automation is allowed; its
 * hooks only call the base ones.
 */
using UnityEngine;

public class Room_GreenHouse : RoomBase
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
        
        if (allowAutomation) RoomAudio.SetRoomAudioActive(true);
    }
}
