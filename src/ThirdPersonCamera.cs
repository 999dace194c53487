using UnityEngine;

public class ThirdPersonCamera : MonoBehaviour
{
    [Header("Objetivo a seguir")]
    public Transform target;         // El Dummy

    [Header("Offset")]
    public Vector3 offset = new Vector3(0, 5, -8);

    [Header("Suavizado")]
    [Range(0f, 1f)]
    public float smoothSpeed = 0.125f;

    private void LateUpdate()
    {
        if (target == null) return;

        // Posición deseada en base al offset local
        Vector3 desiredPosition = target.position + target.rotation * offset;

        // Suavizado entre posición actual y deseada
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed);

        // Aplicar posición
        transform.position = smoothedPosition;

        // Mirar siempre hacia el dummy
        transform.LookAt(target.position + Vector3.up * 1f); // +1f para mirar el pecho del dummy
    }
}
