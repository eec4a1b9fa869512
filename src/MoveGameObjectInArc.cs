// The game's arc move of the Card Hunter AR view: the object it sits on flies to a target along
// an arc (as the captured card does to its slot).
using UnityEngine;

/// <summary>
/// Each time the object is enabled it leaves from where it is and reaches target after duration
/// seconds, rising height units above the straight line at the middle of the way.
/// </summary>
public class MoveGameObjectInArc : MonoBehaviour
{
    public Transform target;
    public float height = 200f;
    public float duration = 1f;

    Vector3 from;
    float elapsed;

    void OnEnable()
    {
        from = transform.position;
        elapsed = 0f;
    }

    void Update()
    {
        if (target == null || elapsed >= duration)
        {
            return;
        }
        elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        Vector3 position = Vector3.Lerp(from, target.position, t);
        position.y += height * 4f * t * (1f - t);
        transform.position = position;
    }
}
