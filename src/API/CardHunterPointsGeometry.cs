// The game's Card Hunter venue point as a map feature: its id, its capture radius and its geometry.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace API
{
    /// <summary>
    /// id is the venue id that the lock call takes; radius is the distance in metres inside which
    /// the player can capture at once.
    /// </summary>
    public partial class CardHunterPoints
    {
        public string id;
        public float radius;
        public FeatureGeometry geometry;
    }

    /// <summary>
    /// A point geometry. coordinates are in GeoJSON order: longitude, then latitude.
    /// </summary>
    [Serializable]
    public class FeatureGeometry
    {
        public string type;
        public List<double> coordinates;

        /// <summary>
        /// The point as x = latitude, y = longitude.
        /// </summary>
        public Vector2 location()
        {
            return new Vector2((float)coordinates[1], (float)coordinates[0]);
        }
    }
}
