/*
 * Pairs a cell index with a color and a cube face taken from a tuple. A null tuple makes GetColor
 * and GetCubeFaceIndex throw.
 */
using System;


namespace Assets.Scripts.Logic
{
    public class SelectGrid
    {
        private Tuple<Color, CubeFaceIndex> data;
        private int gridIndex;
        public SelectGrid(int _gridIndex, Tuple<Color, CubeFaceIndex> _data)
        {
            gridIndex = _gridIndex;
            data = _data;
        }

        public int GetGridIndex()
        {
            return gridIndex;
        }

        public Color GetColor()
        {
            return data.Item1;
        }

        public CubeFaceIndex GetCubeFaceIndex()
        {
            return data.Item2;
        }
    }
}
