/*
 * Coroutine that brakes a 2D rigidbody's horizontal speed linearly to zero over a duration,
 * capping but never raising it each physics step and leaving vertical velocity alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RigidBody2DUtils
{
    public static IEnumerator breakRoutineV2(Rigidbody2D body, float breakingDuration)
    {
        var waitForFixedUpdate = new WaitForFixedUpdate();
        yield return waitForFixedUpdate;

        var oldTime = Time.time;
        var endTime = oldTime + breakingDuration;

        var orgVelX = Mathf.Abs(body.velocity.x);

        while (Time.time < endTime)
        {
            // Bounds are reversed, so this falls from 1 to 0; for a duration of 2, one second in
            // gives 0.5, a cap of half the starting speed.
            var time = Mathf.InverseLerp(endTime, oldTime, Time.time);
            var velX = orgVelX * time;

            var velocity = Mathf.Abs(body.velocity.x);
            if (velocity > velX)
            {
                body.velocity = new Vector2(Mathf.Sign(body.velocity.x) * velX, body.velocity.y);
            }
            yield return waitForFixedUpdate;
        }
    }
}
