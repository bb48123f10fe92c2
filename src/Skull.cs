using UnityEngine;

public class Skull : MonoBehaviour
{
    public float crackDelay = 0.2f;
    bool cracked;

    /// <summary>
    /// Breaks the skull so it can no longer hit a hero. The laser calls this every frame, so
    /// only the first call does anything.
    /// </summary>
    public void Crack()
    {
        if (cracked)
        {
            return;
        }
        cracked = true;

        foreach (Collider2D skullCollider in GetComponents<Collider2D>())
        {
            skullCollider.enabled = false;
        }
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = false;
        }
        Rigidbody2D rigBody = GetComponent<Rigidbody2D>();
        if (rigBody != null)
        {
            rigBody.velocity = Vector2.zero;
            rigBody.angularVelocity = 0f;
            rigBody.gravityScale = 0f;
        }
        Destroy(gameObject, crackDelay);
    }
}
