/*
 * Holds one spline's difficulty: the point indices that allow shooting, diving or speed changes,
 * parsed from comma-separated text, and the enemy counts given by the plain setters. Because this
 * is a struct, setters called on a copy leave the original unchanged.
 */
using Pelsara.Galaga.Data;
using System;
using UnityEngine;
namespace Pelsara.Galaga.Gameplay
{
    public struct SplineDifficulty
    {
        public int[] activeShootingPoints;
        public int[] activeDivingPoints;
        public SpeedEventPointInfo[] activeSpeedPoints;

        public int enemiesAmount;
        public int maxEnemiesDiveAmount;
        public int maxEnemiesShootAmount;

        public void SetShootingPoints(string shootingPoints)
        {
            // Null or empty text keeps the current array, which is null by default.
            if (string.IsNullOrEmpty(shootingPoints))
            {
                return;
            }
            var shootingPointsString = shootingPoints.Split(',');
            activeShootingPoints = new int[shootingPointsString.Length];
            for (int i = 0; i < shootingPointsString.Length; i++)
            {
                // int.Parse throws on any non-integer entry, so "2,5,9" yields 2, 5 and 9, but
                // "2,,9" fails on the empty middle entry.
                activeShootingPoints[i] = int.Parse(shootingPointsString[i]);
            }
        }

        public void SetDivingPoints(string divingPoints)
        {
            if (string.IsNullOrEmpty(divingPoints))
            {
                return;
            }
            var divingPointsString = divingPoints.Split(',');
            // Follows the same rules as SetShootingPoints.
            activeDivingPoints = new int[divingPointsString.Length];
            for (int i = 0; i < divingPointsString.Length; i++)
            {
                activeDivingPoints[i] = int.Parse(divingPointsString[i]);
            }
        }

        public void SetSpeedPoints(string speedPoints)
        {
            if (string.IsNullOrEmpty(speedPoints))
            {
                return;
            }
            var speedPointsString = speedPoints.Split(',');
            activeSpeedPoints = new SpeedEventPointInfo[speedPointsString.Length];

            for (int i = 0; i < speedPointsString.Length; i++)
            {
                // Unlike the integer lists, empty entries are skipped here, so three entries with
                // an empty middle one leave index 1 at its default value.
                if (string.IsNullOrEmpty(speedPointsString[i]))
                {
                    continue;
                }

                activeSpeedPoints[i] = new SpeedEventPointInfo(speedPointsString[i]);
            }
        }

        public void SetEnemyAmount(int enemiesAmount)
        {
            this.enemiesAmount = enemiesAmount;
        }

        public void SetMaxEnemiesDiveAmount(int diveAmount)
        {
            maxEnemiesDiveAmount = diveAmount;
        }

        public void SetMaxEnemiesShootAmount(int shootAmount)
        {
            maxEnemiesShootAmount = shootAmount;
        }
    }
}
