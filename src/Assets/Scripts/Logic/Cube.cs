/*
 * Models a six-faced cube that carries three colors, each on two faces, and rolls it across the
 * board. Each face key maps to a pair: a color and the face that color started on. After any
 * number of rolls, GetColor therefore tells both what shows on a side and where it came from. The
 * copy constructor builds fresh pairs in a new dictionary, so rolling a copy leaves the source
 * untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class Cube 
    {
        private CubeType cubeType; //方块类型
        //由六个方向序号索引的颜色映射组成方块
        private Dictionary<CubeFaceIndex, Tuple<Color, CubeFaceIndex>> colorMap;

        //构造方法
        public Cube(CubeType _cubeType)
        {
            cubeType = _cubeType;
            colorMap = new Dictionary<CubeFaceIndex, Tuple<Color, CubeFaceIndex>>();
            List<Color> colorList = new List<Color>();
            //初始化
            switch(_cubeType)
            {
                case CubeType.Yellow_Blue_Red:
                {
                    colorList.Add(Color.Yellow); colorList.Add(Color.Blue); colorList.Add(Color.Red);
                }break;
                case CubeType.Yellow_Red_Blue:
                {
                    colorList.Add(Color.Yellow); colorList.Add(Color.Red); colorList.Add(Color.Blue);

                }
                break;
                case CubeType.Blue_Red_Yellow:
                {
                    colorList.Add(Color.Blue); colorList.Add(Color.Red); colorList.Add(Color.Yellow);
                }
                break;
                case CubeType.Blue_Yellow_Red:
                {
                    colorList.Add(Color.Blue); colorList.Add(Color.Yellow); colorList.Add(Color.Red);
                }
                break;
                case CubeType.Red_Blue_Yellow:
                {
                    colorList.Add(Color.Red); colorList.Add(Color.Blue); colorList.Add(Color.Yellow);
                }
                break;
                case CubeType.Red_Yellow_Blue:
                {
                    colorList.Add(Color.Red); colorList.Add(Color.Yellow); colorList.Add(Color.Blue);
                }
                break;
            }
            // Face i gets colorList[i % 3], so faces i and i + 3 share a color. Example:
            // Yellow_Blue_Red puts Yellow on faces 0 and 3, Blue on 1 and 4, and Red on 2 and 5. A
            // CubeType the switch does not handle leaves colorList empty, and the indexer throws.
            for(int i = 0; i < 6; ++i)
            {
                CubeFaceIndex curIndex = (CubeFaceIndex)i;
                int colorIndex = i % 3;
                colorMap[curIndex] = new Tuple<Color, CubeFaceIndex>(colorList[colorIndex], curIndex);
            }
        }

        //拷贝构造
        public Cube(Cube _cube)
        {
            cubeType = _cube.cubeType;
            colorMap = new Dictionary<CubeFaceIndex, Tuple<Color, CubeFaceIndex>>();

            // Casting 0 to 5 covers the same six keys the first constructor fills, so every lookup
            // in the source finds its key.
            for (int i = 0; i < 6; ++i)
            {
                CubeFaceIndex curFace = (CubeFaceIndex)i;
                var curTuple = _cube.GetColor(curFace);
                colorMap[curFace] = new Tuple<Color, CubeFaceIndex>(curTuple.Item1, curTuple.Item2);
            }
        }

        //获取方块指定的颜色面
        public Tuple<Color, CubeFaceIndex> GetColor(CubeFaceIndex dir)
        {
            return colorMap[dir];
        }

        //根据格子方向回滚方块
        public void RotateByGridDirection(GridDirection dir)
        {
            // Each roll is a four-face cycle that starts from the old Down face, saved here before
            // it is overwritten; the two faces on the rolling axis stay put. Example: rolling Down
            // moves Front to Down, Up to Front, Back to Up, and the old Down to Back.
            Tuple<Color, CubeFaceIndex> temp = colorMap[CubeFaceIndex.Down];
            // A GridDirection value outside these four cases leaves the cube unchanged.
            switch(dir)
            {
                case GridDirection.Down:
                    {
                        colorMap[CubeFaceIndex.Down] = colorMap[CubeFaceIndex.Front];
                        colorMap[CubeFaceIndex.Front] = colorMap[CubeFaceIndex.Up];
                        colorMap[CubeFaceIndex.Up] = colorMap[CubeFaceIndex.Back];
                        colorMap[CubeFaceIndex.Back] = temp;
                    }
                break;
                // Left and Right are inverse cycles, as are Down and Up, so rolling one way and
                // then back restores the map.
                case GridDirection.Left:
                {
                    colorMap[CubeFaceIndex.Down] = colorMap[CubeFaceIndex.Left];
                    colorMap[CubeFaceIndex.Left] = colorMap[CubeFaceIndex.Up];
                    colorMap[CubeFaceIndex.Up] = colorMap[CubeFaceIndex.Right];
                    colorMap[CubeFaceIndex.Right] = temp;
                }
                break;
                case GridDirection.Right:
                {
                    colorMap[CubeFaceIndex.Down] = colorMap[CubeFaceIndex.Right];
                    colorMap[CubeFaceIndex.Right] = colorMap[CubeFaceIndex.Up];
                    colorMap[CubeFaceIndex.Up] = colorMap[CubeFaceIndex.Left];
                    colorMap[CubeFaceIndex.Left] = temp;
                }
                break;
                case GridDirection.Up:
                {
                    colorMap[CubeFaceIndex.Down] = colorMap[CubeFaceIndex.Back];
                    colorMap[CubeFaceIndex.Back] = colorMap[CubeFaceIndex.Up];
                    colorMap[CubeFaceIndex.Up] = colorMap[CubeFaceIndex.Front];
                    colorMap[CubeFaceIndex.Front] = temp;
                }
                break;
            }
        }

        //得到方块类型
        public CubeType GetCubeType()
        {
            return cubeType;
        }
    }

}
