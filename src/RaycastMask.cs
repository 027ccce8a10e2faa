/*
 * Filters UI raycasts on an Image so a hit counts only where the sprite texel under the pointer
 * has alpha above zero. IsRaycastLocationValid converts the screen point to rect coordinates
 * measured from the bottom-left corner, maps them to a texel of the sprite's texture rect, and
 * reads that pixel. Non-sliced images are mapped proportionally, and sliced ones keep their
 * borders at one texel per unit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
	private Image _image;

	private Sprite _sprite;

	private void Start()
	{
		this._image = base.GetComponent<Image>();
	}

	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		this._sprite = this._image.sprite;
		RectTransform rectTransform = base.transform as RectTransform;
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(base.transform as RectTransform, sp, eventCamera, out localPoint);
		// localPoint is measured from the pivot. Adding pivot times size moves the origin to the
		// bottom-left corner: with pivot 0.5 and width 100, local x −50 becomes 0.
		Vector2 point = new Vector2(localPoint.x + rectTransform.pivot.x * rectTransform.rect.width, localPoint.y + rectTransform.pivot.y * rectTransform.rect.height);
		Rect textureRect = this._sprite.textureRect;
		Rect rect = rectTransform.rect;
		int texelX = 0;
		int texelY = 0;
		if (this._image.type != Image.Type.Sliced)
		{
			// Stretches the whole rect over textureRect. Example: point.x 50 in a width of 100
			// with a texture rect 64 wide at x 0 gives texel 32.
			texelX = Mathf.FloorToInt((float)textureRect.x + (float)textureRect.width * point.x / rect.width);
			texelY = Mathf.FloorToInt((float)textureRect.y + (float)textureRect.height * point.y / rect.height);
		}
		else
		{
			Vector4 border = this._sprite.border;
			// Sprite border is left, bottom, right, top. Inside a border the texel offset equals
			// the rect offset from that edge.
			if (point.x < border.x)
			{
				texelX = Mathf.FloorToInt((float)textureRect.x + point.x);
			}
			else if (point.x > rect.width - border.z)
			{
				texelX = Mathf.FloorToInt((float)textureRect.x + (float)textureRect.width - (rect.width - point.x));
			}
			else
			{
				// Middle band scaled between the borders. Example: rect width 200, borders 10 and
				// 10, texture width 40 at x 0, point.x 105 gives 10 + 95/180 × 20 = 20.55, floored
				// to 20.
				texelX = Mathf.FloorToInt((float)textureRect.x + border.x + (point.x - border.x) / (rect.width - border.x - border.z) * ((float)textureRect.width - border.x - border.z));
			}
			if (point.y < border.y)
			{
				texelY = Mathf.FloorToInt((float)textureRect.y + point.y);
			}
			else if (point.y > rect.height - border.w)
			{
				texelY = Mathf.FloorToInt((float)textureRect.y + (float)textureRect.height - (rect.height - point.y));
			}
			else
			{
				texelY = Mathf.FloorToInt((float)textureRect.y + border.y + (point.y - border.y) / (rect.height - border.y - border.w) * ((float)textureRect.height - border.y - border.w));
			}
		}
		try
		{
			// GetPixel throws a UnityException on a texture that is not readable. The handler
			// logs, removes this filter and reports no hit for that raycast.
			Color pixel = this._sprite.texture.GetPixel(texelX, texelY);
			return pixel.a > 0f;
		}
		catch (UnityException ex)
		{
			Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'" + ex.ToString());
			UnityEngine.Object.Destroy(this);
		}
		return false;
	}
}
