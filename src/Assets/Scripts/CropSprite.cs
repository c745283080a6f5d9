/*
 * Once, on the first Update (also in edit mode), crops the first child UI2DSprite, or failing that
 * the first child SpriteRenderer, to fractions of its width and height.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CropSprite : MonoBehaviour {
	
	[Range(0f,1f)]
	public float verticalCrop = 0.5f;
	[Range(0f,1f)]
	public float horizontalCrop = 0.5f;
	
	public bool cropFromTop = false;
	
	private bool inited = false;
	
	// Update is called once per frame
	void Update () {
		if (!inited){
			UI2DSprite sp = GetComponentInChildren<UI2DSprite> ();
			if (sp != null){
				Rect r = sp.sprite2D.rect;
				
				// The rect shrinks toward its bottom-left corner. Unless cropFromTop is set, y is
				// raised so the kept area is the top of the original. For example, height 100 with
				// verticalCrop 0.5 gives height 50 and y raised by 50.
				Rect newR = sp.sprite2D.rect;
				newR.height *= verticalCrop;
				newR.width *= horizontalCrop;
				if (!cropFromTop)
					newR.y += (r.height - newR.height);
				
				
				 Sprite s = new Sprite();
                s = Sprite.Create(sp.sprite2D.texture, newR, new Vector2(0.5f, 0.5f), 100f);
				sp.sprite2D = s;
				
				Vector3 pos = sp.transform.localPosition;
				pos.x += (r.width - newR.width) / 2f;
				pos.y += (r.height - newR.height) / 2f;
				sp.transform.localPosition = pos;
				
				sp.width = (int)(sp.width * horizontalCrop);
				sp.height = (int)(sp.height * verticalCrop);
			}else{
				SpriteRenderer sr = GetComponentInChildren<SpriteRenderer> ();
				if (sr != null){
					Sprite s = new Sprite();
					Rect newR = sr.sprite.rect;
				newR.height *= verticalCrop;
				newR.width *= horizontalCrop;
					

						s = Sprite.Create(sr.sprite.texture, newR, new Vector2(0.5f, 0.5f), 100f);
					
					sr.sprite = s;
				}
			}
			
			
			// Set even when no sprite was found, so a missing child is never retried.
			inited = true;
		}
	}
}
