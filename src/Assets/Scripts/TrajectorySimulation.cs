/*
 * Previews a throw as a line: PhysicsCast turns the force into a starting velocity (force / mass ×
 * fixedDeltaTime), then steps under scaled gravity in 0.05 s steps, adding one point per step
 * until the segment count is reached or a linecast against the mask hits, where the line ends at
 * the hit point.
 */
using UnityEngine;

public static class TrajectorySimulation {
    // Draws the path that a body takes when the force is added to it for one physics step.
    public static void PhysicsCast(Vector3 origin, Vector3 direction, float force, LineRenderer line, int segments, LayerMask mask, float mass, float gravityScale) {
        Vector2 velocity = (Vector2)direction.normalized * (force / mass * Time.fixedDeltaTime);
        Vector2 position = origin;
        float step = 0.05f;

        line.positionCount = 1;
        line.SetPosition(0, position);

        for (int i = 1; i < segments; i++) {
            velocity += Physics2D.gravity * gravityScale * step;
            Vector2 next = position + velocity * step;
            RaycastHit2D hit = Physics2D.Linecast(position, next, mask);

            line.positionCount = i + 1;
            if (hit.collider != null) {
                line.SetPosition(i, hit.point);
                return;
            }
            line.SetPosition(i, next);
            position = next;
        }
    }
}
