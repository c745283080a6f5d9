/*
 * Lets a placed tile in the scene editor be highlighted, deleted or toggled walkable with the
 * mouse. Start gives the object a 2D box collider so mouse events reach it. Hovering adds a
 * ping-pong colour tween to each child sprite renderer, and leaving removes those tweens and
 * restores originalColor. Update acts only while the pointer is over the tile: right click deletes
 * it, and left click in walkables mode flips its walkable flag.
 */
using UnityEngine;

public class EditorTileObject : MonoBehaviour {

    bool selected = false;

    SpriteRenderer[] spriteRenderers;

    Color originalColor = Color.white;
    Color selectedColor = Color.green;

    // Initialization.
    void Start() {
        spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer sr in spriteRenderers)
        {
            if (gameObject.GetComponent<Collider>() == null)
            {
                BoxCollider2D tmpBC2D = gameObject.AddComponent<BoxCollider2D>();
                if (sr.gameObject != gameObject)
                {
                    // For a sprite on a child object, the collider is sized from the sprite rect
                    // divided by 100 and centred on the sprite bounds. A sprite on this object
                    // itself leaves the collider at its default size.
                    tmpBC2D.size = new Vector2(sr.sprite.rect.width / 100, sr.sprite.rect.height / 100);
                    tmpBC2D.offset = sr.sprite.bounds.center;
                }
            }
        }
    }

    void OnMouseEnter()
    {
        foreach (SpriteRenderer sr in spriteRenderers)
        {
            TweenColor tweenC = sr.gameObject.AddComponent<TweenColor>();
            tweenC.duration = 0.5f;
            tweenC.from = originalColor;
            tweenC.to = selectedColor;
            tweenC.style = UITweener.Style.PingPong;
            tweenC.PlayForward();
        }

        selected = true;
    }

    void OnMouseExit()
    {
        foreach (SpriteRenderer sr in spriteRenderers)
        {
            TweenColor tweenC = sr.gameObject.GetComponent<TweenColor>();
            tweenC.color = originalColor;

            DestroyImmediate(tweenC);
        }

        selected = false;
    }

    void Update()
    {
        if (selected && Input.GetMouseButtonDown(1))
        {
            // Runs the exit cleanup so the tweens are removed and selected is cleared before the
            // tile is destroyed.
            OnMouseExit();
            DestroyImmediate(this.gameObject);
        }
        else if (selected && Input.GetMouseButtonDown(0))
        {
            if (SceneEditorManager.Instance.toggleWalkablesMode)
            {
                SpriteInfo si = gameObject.GetComponent<SpriteInfo>();
                if (si != null)
                {
                    si.isWalkable = !si.isWalkable;
                    // originalColor is both the colour each hover tween starts from and the colour
                    // restored on exit. After the pointer leaves, white shows a walkable tile and
                    // red a blocked one.
                    originalColor = si.isWalkable ? Color.white : Color.red;
                }
                else
                {
                    FurnitureObject fo = gameObject.GetComponent<FurnitureObject>();
                    fo.isWalkable = !fo.isWalkable;
                    originalColor = fo.isWalkable ? Color.white : Color.red;
                }
            }
        }
    }

}
