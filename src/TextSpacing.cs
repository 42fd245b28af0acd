/*
 * Adds horizontal spacing between characters of a UI Text by editing its generated mesh.
 * ModifyMesh splits the text on newlines into Line ranges over the vertex stream, assuming six
 * stream vertices per character and one extra character per newline. Each character is shifted
 * right by its index within the line times _textSpacing, then the line is re-centered or
 * re-aligned right to match the Text's alignment. Changed stream vertices are written back into
 * the VertexHelper's four-vertex quads.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Range of stream vertices, six per character, covering one text line.
/// </summary>
public class Line
{
    private int _startVertexIndex;
    private int _endVertexIndex;

    private int _vertexCount;

    public int StartVertexIndex
    {
        get { return _startVertexIndex; }
    }

    public int EndVertexIndex
    {
        get { return _endVertexIndex; }
    }

    public int VertexCount
    {
        get { return _vertexCount; }
    }

    public Line(int startVertexIndex, int length)
    {
        _startVertexIndex = startVertexIndex;
        // e.g. start 0 and length 4 gives vertices 0 to 23.
        _endVertexIndex = length * 6 - 1 + startVertexIndex;
        _vertexCount = length * 6;
    }
}

[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float _textSpacing = 1;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!this.IsActive() || vh.currentVertCount == 0)
        {
            return;
        }

        // Line breaks and alignment are read from a Text on the same object.
        Text t = GetComponent<Text>();
        if (t == null)
        {
            Debug.LogError("Missing Text component");
            return;
        }

        List<UIVertex> stream = new List<UIVertex>();
        vh.GetUIVertexStream(stream);

        string[] lines = t.text.Split('\n');
        Line[] infos = new Line[lines.Length];
        for (int i = 0; i < infos.Length; ++i)
        {
            // All lines but the last count one extra character for the newline; e.g. "ab\ncd"
            // gives ranges 0–17 and 18–29.
            if (i == 0)
            {
                infos[0] = new Line(0, lines[i].Length + 1);
            }
            else if (i > 0 && i < infos.Length - 1)
            {
                infos[i] = new Line(infos[i - 1].EndVertexIndex + 1, lines[i].Length + 1);
            }
            else
            {
                infos[i] = new Line(infos[i - 1].EndVertexIndex + 1, lines[i].Length);
            }
        }

        for (int i = 0; i < infos.Length; ++i)
        {
            Vector3 _firstOffset = Vector3.zero;
            Vector3 _lastOffset = Vector3.zero;
            Vector3 _firstOffset_2 = Vector3.zero;
            Vector3 _lastOffset_2 = Vector3.zero;

            for (int j = infos[i].StartVertexIndex; j <= infos[i].EndVertexIndex; ++j)
            {
                // Ranges can run past the real vertex stream, so those indices are skipped.
                if (j < 0 || j >= stream.Count)
                    continue;

                UIVertex vert = stream[j];

                // The _2 vectors record the line's first and last original positions, the others
                // the spaced ones; a zero vector counts as unset.
                if (_firstOffset_2 == Vector3.zero)
                {
                    _firstOffset_2 = new Vector3(vert.position.x, vert.position.y, vert.position.z);
                }
                _lastOffset_2 = new Vector3(vert.position.x, vert.position.y, vert.position.z);

                if (j != 0)
                {
                    // Integer division gives the character index within the line: vertices 6–11
                    // move by _textSpacing, 12–17 by twice that.
                    vert.position = vert.position + new Vector3(_textSpacing * ((j - infos[i].StartVertexIndex) / 6), 0, 0);
                }

                if (_firstOffset == Vector3.zero)
                {
                    _firstOffset = new Vector3(vert.position.x, vert.position.y, vert.position.z);
                }
                _lastOffset = new Vector3(vert.position.x, vert.position.y, vert.position.z);

                stream[j] = vert;

                // Stream vertices 0, 1, 2 and 4 of each six map to quad vertices 0 to 3, while 3
                // and 5 repeat corners; e.g. stream 10 maps to 1*4+4-1 = 7.
                if (j % 6 <= 2)
                {
                    vh.SetUIVertex(vert, j / 6 * 4 + j % 6);
                }

                if (j % 6 == 4)
                {
                    vh.SetUIVertex(vert, j / 6 * 4 + j % 6 - 1);
                }
            }

            //Center Manully
            if (t.alignment == TextAnchor.LowerCenter || t.alignment == TextAnchor.MiddleCenter || t.alignment == TextAnchor.UpperCenter)
            {
                // Shifting by original center minus spaced center cancels the line's rightward
                // growth; e.g. a span of 0–100 spaced to 0–130 moves back by 15.
                Vector3 originalCenter = _firstOffset_2 + (_lastOffset_2 - _firstOffset_2) / 2;
                Vector3 spacedCenter = _firstOffset + (_lastOffset - _firstOffset) / 2;

                for (int j = infos[i].StartVertexIndex; j <= infos[i].EndVertexIndex; ++j)
                {
                    if (j < 0 || j >= stream.Count)
                        continue;

                    UIVertex vert = stream[j];

                    vert.position = vert.position + originalCenter - spacedCenter;

                    stream[j] = vert;

                    if (j % 6 <= 2)
                    {
                        vh.SetUIVertex(vert, j / 6 * 4 + j % 6);
                    }

                    if (j % 6 == 4)
                    {
                        vh.SetUIVertex(vert, j / 6 * 4 + j % 6 - 1);
                    }
                }
            }

            //Right Manully
            if (t.alignment == TextAnchor.LowerRight || t.alignment == TextAnchor.MiddleRight || t.alignment == TextAnchor.UpperRight)
            {
                for (int j = infos[i].StartVertexIndex; j <= infos[i].EndVertexIndex; ++j)
                {
                    if (j < 0 || j >= stream.Count)
                        continue;

                    UIVertex vert = stream[j];

                    // Moves the line so its last vertex returns to its original spot, keeping the
                    // right edge fixed.
                    vert.position = vert.position + _lastOffset_2 - _lastOffset;

                    stream[j] = vert;

                    if (j % 6 <= 2)
                    {
                        vh.SetUIVertex(vert, j / 6 * 4 + j % 6);
                    }

                    if (j % 6 == 4)
                    {
                        vh.SetUIVertex(vert, j / 6 * 4 + j % 6 - 1);
                    }
                }
            }
        }
    }

}
