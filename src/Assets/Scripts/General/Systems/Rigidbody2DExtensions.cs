using UnityEngine;

public static class Rigidbody2DExtensions
{
    // Pushes the body away from the position, weaker with distance, and not at all past the radius.
    public static void AddExplosionForce(this Rigidbody2D body, float force, Vector3 position, float radius)
    {
        Vector2 direction = body.transform.position - position;
        float distance = direction.magnitude;
        if (distance > radius) return;

        body.AddForce(direction.normalized * force * (1 - distance / radius));
    }
}
