using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Part of the example's scene: seats the crew the scene starts with, once the rooms have started
/// (a room takes pioneers only after its Start has found its audio emitter).
/// </summary>
public class StartingCrew : MonoBehaviour
{
    public List<RoomBase> rooms = new List<RoomBase>();
    public List<PioneerBase> pioneers = new List<PioneerBase>();

    private IEnumerator Start()
    {
        yield return null;
        for (int i = 0; i < pioneers.Count; i++) rooms[i].AssignPioneer(pioneers[i]);
    }
}
