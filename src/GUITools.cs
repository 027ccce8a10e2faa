/*
 * Static helpers for immediate-mode GUI layout. They convert rectangles between screen fractions
 * and pixels, scale a layout designed for 800 by 600 to the current screen, draw a textured quad
 * through GL in normalized orthographic space, and hit-test a point against a rectangle whose y
 * marks its top edge.
 */
using UnityEngine;

public class GUITools {

    public static void RectanglePercentToPixel(ref Rect rectangle)
    {
        rectangle.x *= Screen.width;
        rectangle.y *= Screen.height;
        rectangle.width *= Screen.width;
        rectangle.height *= Screen.height;
    }

    /// <summary>
    /// Inverse of RectanglePercentToPixel; e.g. x 960 on a 1920-wide screen becomes 0.5.
    /// </summary>
    public static void RectanglePixelToPercent(ref Rect rectangle)
    {
        rectangle.x /= Screen.width;
        rectangle.y /= Screen.height;
        rectangle.width /= Screen.width;
        rectangle.height /= Screen.height;
    }

    static public void DrawQuad(Rect quad, Material m)
    {
        Vector3 quadPos = new Vector3(quad.x, quad.y, 0);

        GL.PushMatrix();
        m.SetPass(0);
        // LoadOrtho maps 0 to 1 across the screen with y upward, so quad must be given in
        // fractions, with y as the top edge and height extending downward.
        GL.LoadOrtho();           // Set up an orthographic projection
        GL.Begin(GL.QUADS);         // Start drawing a quad primitive
        GL.Color(Color.white);
        GL.TexCoord(new Vector3(0, 1, 0));
        GL.Vertex(quadPos);         // Top-left vertex
        quadPos.x += quad.width;
        GL.TexCoord(new Vector3(1, 1, 0));
        GL.Vertex(quadPos);    // Top-right vertex
        quadPos.y -= quad.height;
        GL.TexCoord(new Vector3(1, 0, 0));
        GL.Vertex(quadPos);    // Bottom-right vertex
        quadPos.x -= quad.width;
        GL.TexCoord(new Vector3(0, 0, 0));
        GL.Vertex(quadPos);         // Bottom-left vertex
        GL.End();                   // Done drawing QUAD
        GL.PopMatrix();
    }

    /// <summary>
    /// Same as the other overload, but tints the vertices with c instead of white.
    /// </summary>
    static public void DrawQuad(Rect quad, Material m, Color c)
    {
        Vector3 quadPos = new Vector3(quad.x, quad.y, 0);

        GL.PushMatrix();
        m.SetPass(0);
        GL.LoadOrtho();           // Set up an orthographic projection
        GL.Begin(GL.QUADS);         // Start drawing a quad primitive
        GL.Color(c);
        GL.TexCoord(new Vector3(0, 1, 0));
        GL.Vertex(quadPos);         // Top-left vertex
        quadPos.x += quad.width;
        GL.TexCoord(new Vector3(1, 1, 0));
        GL.Vertex(quadPos);    // Top-right vertex
        quadPos.y -= quad.height;
        GL.TexCoord(new Vector3(1, 0, 0));
        GL.Vertex(quadPos);    // Bottom-right vertex
        quadPos.x -= quad.width;
        GL.TexCoord(new Vector3(0, 0, 0));
        GL.Vertex(quadPos);         // Bottom-left vertex
        GL.End();                   // Done drawing QUAD
        GL.PopMatrix();
    }

    static public Rect ResizeGUI(Rect _rect)
    {
        // Each value is taken as a fraction of an 800 by 600 layout; e.g. width 400 on a 1920-wide
        // screen becomes 960.
        float rectWidth = _rect.width / 800;
        float FilScreenWidth = rectWidth * Screen.width;

        float rectHeight = _rect.height / 600;
        float FilScreenHeight = rectHeight * Screen.height;

        float FilScreenLeft = _rect.x / 800 * Screen.width;

        float FilScreenTop = _rect.y / 600 * Screen.height;

        Rect rect = new Rect(FilScreenLeft, FilScreenTop, FilScreenWidth, FilScreenHeight);
        return rect;
    }

    /// <summary>
    /// Uses the same top-edge convention as DrawQuad: y is the top and the rect spans down to y -
    /// height, and points on the edges count as inside.
    /// </summary>
    public static bool isInsideRect(Vector3 pos, Rect rect)
    {
        if (pos.x < rect.x)
        {
            return false;
        }

        if (pos.x > rect.x + rect.width)
        {
            return false;
        }

        if (pos.y > rect.y)
        {
            return false;
        }

        if (pos.y < rect.y - rect.height)
        {
            return false;
        }

        return true;
    }
}
