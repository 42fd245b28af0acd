/*
 * Produces a Cube whose CubeType is drawn uniformly from the integer values 0 through 5.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class CubeGenerator {
        System.Random ran;

        public CubeGenerator() {
            ran = new System.Random();
        }

        public Cube GenerateCube() {
            return new Cube((CubeType)ran.Next(0, 6));
        }
    }
}
