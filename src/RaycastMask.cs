/*
 * Lets a UI Image accept pointer hits only where its sprite pixel is not fully transparent and,
 * for Filled images, only inside the part that is currently filled. As the canvas raycast filter,
 * IsRaycastLocationValid turns the screen point into rect coordinates measured from the
 * bottom-left corner. It then maps them to a texel of the sprite's texture according to the image
 * type, proportionally for Simple and Filled and border-preserving for Sliced, and reads that
 * texel's alpha. The Image is cached in Start and the sprite is re-read on each test. The texture
 * must be readable, otherwise the hit is refused and an error logged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    /// <summary>
    /// Set in Start and read by each hit test, which therefore depends on Start having run.
    /// </summary>
    Image m_Image;
    /// <summary>
    /// Re-read from the Image on every test, so a sprite change applies at once.
    /// </summary>
    Sprite m_Sprite;

    /// <summary>
    /// Called by the canvas raycaster for each candidate hit; returning false drops this graphic
    /// from the hit results.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 screenPosition, Camera eventCamera)
    {
        m_Sprite = m_Image.sprite;

        RectTransform rt = (RectTransform)transform;

        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screenPosition, eventCamera, out localPos);

        // localPos is measured from the pivot; adding pivot times size moves the origin to the
        // bottom-left corner. With width 200 and pivot x 0.5, localPos.x -100 becomes 0 and 100
        // becomes 200.
        Vector2 pos = new Vector2(localPos.x + rt.pivot.x * rt.rect.width, localPos.y + rt.pivot.y * rt.rect.height);

        Rect textureRect = m_Sprite.textureRect;
        Rect rect = rt.rect;
        Vector2Int pixelPos = new Vector2Int(0, 0);
        // Position as a 0 to 1 fraction of the rect, used by the proportional mappings and by the
        // fill tests.
        Vector2 relativePos = new Vector2(pos.x / rect.width, pos.y / rect.height);
        bool valid = false;
        switch (m_Image.type)
        {
            case Image.Type.Filled:
                // Filled images map proportionally like Simple; the fill test result is later
                // combined with the alpha test.
                pixelPos = new Vector2Int(Mathf.FloorToInt(textureRect.x + textureRect.width * relativePos.x), Mathf.FloorToInt(textureRect.y + textureRect.height * relativePos.y));
                if (m_Image.fillMethod == Image.FillMethod.Horizontal || m_Image.fillMethod == Image.FillMethod.Vertical)
                {
                    float fillValue = 0;
                    switch (m_Image.fillMethod)
                    {
                        case Image.FillMethod.Horizontal:
                            fillValue = relativePos.x;
                            break;
                        case Image.FillMethod.Vertical:
                            fillValue = relativePos.y;
                            break;
                    }
                    // Origin 0 fills from the left or bottom, 1 from the right or top. With
                    // fillAmount 0.3, origin 0 accepts fractions up to 0.3 and origin 1 accepts
                    // fractions from 0.7 up.
                    valid = m_Image.fillOrigin == 0 && fillValue <= m_Image.fillAmount || m_Image.fillOrigin == 1 && fillValue >= 1 - m_Image.fillAmount;
                }
                else
                {
                    Vector2 pivot = new Vector2();
                    float angle = 0;
                    float arc = 0;
                    float fillValue = 0;

                    // pivot becomes the vector from the fill centre (a corner, an edge midpoint or
                    // the middle, scaled so the filled area spans one unit) to the point; angle is
                    // where the sweep starts and arc is its full size.
                    switch (m_Image.fillMethod)
                    {
                        case Image.FillMethod.Radial90:
                            arc = Mathf.PI / 2;
                            switch ((Image.Origin90)m_Image.fillOrigin)
                            {
                                case Image.Origin90.BottomLeft:
                                    pivot = relativePos;
                                    angle = 0;
                                    break;
                                case Image.Origin90.BottomRight:
                                    pivot = relativePos + Vector2.left;
                                    angle = Mathf.PI / 2;
                                    break;
                                case Image.Origin90.TopLeft:
                                    pivot = relativePos + Vector2.down;
                                    angle = -Mathf.PI / 2;
                                    break;
                                case Image.Origin90.TopRight:
                                    pivot = relativePos - Vector2.one;
                                    angle = -Mathf.PI;
                                    break;
                            }
                            break;
                        case Image.FillMethod.Radial180:
                            arc = Mathf.PI;
                            switch ((Image.Origin180)m_Image.fillOrigin)
                            {
                                case Image.Origin180.Bottom:
                                    pivot = new Vector2(2 * relativePos.x - 1, relativePos.y);
                                    angle = 0;
                                    break;
                                case Image.Origin180.Right:
                                    pivot = new Vector2(relativePos.x - 1, 2 * relativePos.y - 1);
                                    angle = Mathf.PI / 2;
                                    break;
                                case Image.Origin180.Left:
                                    pivot = new Vector2(relativePos.x, 2 * relativePos.y - 1);
                                    angle = -Mathf.PI / 2;
                                    break;
                                case Image.Origin180.Top:
                                    pivot = new Vector2(2 * relativePos.x - 1, relativePos.y - 1);
                                    angle = -Mathf.PI;
                                    break;
                            }
                            break;
                        case Image.FillMethod.Radial360:
                            pivot = new Vector2(2 * relativePos.x - 1, 2 * relativePos.y - 1);
                            arc = Mathf.PI * 2;
                            switch ((Image.Origin360)m_Image.fillOrigin)
                            {
                                case Image.Origin360.Bottom: angle = -Mathf.PI / 2; break;
                                case Image.Origin360.Top: angle = Mathf.PI / 2; break;
                                case Image.Origin360.Left: angle = -Mathf.PI; break;
                                case Image.Origin360.Right: angle = 0; break;
                            }
                            break;
                    }
                    fillValue = Mathf.Atan2(pivot.y, pivot.x);

                    // Atan2 returns -π to π; lifting values below the start by 2π puts every
                    // direction in [angle, angle + 2π), so it can be compared along the sweep.
                    if (fillValue < angle)
                        fillValue += Mathf.PI * 2;

                    // Example, Radial360 from Right (angle 0), counter-clockwise, fillAmount 0.25:
                    // the top-centre point gives pivot (0, 1) and Atan2 π/2, which equals 2π·0.25,
                    // so it is accepted; clockwise, the accepted range starts at 2π·0.75.
                    valid = m_Image.fillClockwise && (fillValue >= angle + arc * (1 - m_Image.fillAmount)) || !m_Image.fillClockwise && (fillValue <= angle + arc * m_Image.fillAmount);
                }
                break;
            case Image.Type.Sliced:
                {
                    Vector4 border = m_Sprite.border;
                    valid = true;
                    // border is left, bottom, right, top. Corners map one to one from rect units
                    // to texels and the middle is stretched: with width 100, borders 10 and 10,
                    // and texture width 40 at x 0, pos.x 55 gives 10 + 45/80·20 = 21.25, so texel
                    // 21.
                    if (pos.x < border.x)
                        pixelPos.x = Mathf.FloorToInt(textureRect.x + pos.x);
                    else if (pos.x > rect.width - border.z)
                        pixelPos.x = Mathf.FloorToInt(textureRect.x + textureRect.width - (rect.width - pos.x));
                    else
                        pixelPos.x = Mathf.FloorToInt(textureRect.x + border.x + (pos.x - border.x) / (rect.width - border.x - border.z) * (textureRect.width - border.x - border.z));
                    if (pos.y < border.y)
                        pixelPos.y = Mathf.FloorToInt(textureRect.y + pos.y);
                    else if (pos.y > rect.height - border.w)
                        pixelPos.y = Mathf.FloorToInt(textureRect.y + textureRect.height - (rect.height - pos.y));
                    else
                        pixelPos.y = Mathf.FloorToInt(textureRect.y + border.y + (pos.y - border.y) / (rect.height - border.y - border.w) * (textureRect.height - border.y - border.w));
                    break;
                }
            // Tiled and any other type take this proportional mapping across the whole rect.
            case Image.Type.Simple:
            default:
                valid = true;
                pixelPos = new Vector2Int(Mathf.FloorToInt(textureRect.x + textureRect.width * relativePos.x), Mathf.FloorToInt(textureRect.y + textureRect.height * relativePos.y));
                break;
        }

        try
        {
            // Out-of-range texels are rejected before GetPixel is called.
            if (pixelPos.x < 0 || pixelPos.y < 0 || pixelPos.x >= m_Sprite.texture.width || pixelPos.y >= m_Sprite.texture.height)
                return false;
            // Any alpha above 0 counts; for Filled images the point must also have passed the fill
            // test.
            valid &= m_Sprite.texture.GetPixel(pixelPos.x, pixelPos.y).a > 0.0f;
        }
        catch (UnityException)
        {
            // GetPixel throws UnityException on a texture without read access; the hit is then
            // refused.
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            return false;
        }
        return valid;
    }

    void Start()
    {
        m_Image = GetComponent<Image>();
    }
}
