// Stand-in of Unity's Cinemachine package (not its code): virtual cameras and a target group.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine;

public class CinemachineVirtualCamera : MonoBehaviour
{
    public Transform LookAt;
    public Transform Follow;
    public int Priority;
}

public class CinemachineTargetGroup : MonoBehaviour
{
    public List<Transform> members = new List<Transform>();

    public void AddMember(Transform t, float weight, float radius) => members.Add(t);
    public void RemoveMember(Transform t) => members.Remove(t);
}
