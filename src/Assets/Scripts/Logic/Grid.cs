/*
 * One board cell: it stores a fixed index and a color that starts as None and is reset to None by
 * ClearGrid. Its column and row are derived from the index on a board nine cells wide.
 */
namespace Assets.Scripts.Logic
{
    public class Grid
    {
        private int gridIndex;
        private Color color;

        public Grid(int _gridIndex)
        {
            gridIndex = _gridIndex;
            color = Color.None;
        }

        public void ClearGrid()
        {
            color = Color.None;
        }

        public void SetColor(Color _color)
        {
            color = _color;
        }

        public Color GetColor()
        {
            return color;
        }
        public int GetGridIndex()
        {
            return gridIndex;
        }

        /// <summary>
        /// Example: index 38 gives column 38 % 9 = 2 and row 38 / 9 = 4.
        /// </summary>
        public int GetX()
        {
            return gridIndex % 9;
        }

        public int GetY()
        {
            return gridIndex / 9;
        }
    }
}
