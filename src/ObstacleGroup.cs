/*
 * Groups obstacles under an id and a group type. AddObstacle appends new obstacles to the group's
 * list. SetRandomObstacleType draws a single ObstacleType and applies it, together with the group
 * type, to every obstacle already in the list, so the whole group ends up sharing one type.
 */
#region using

using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace OI2
{
    public class ObstacleGroup
    {
        // OILFIELD

        int id;

        ObstacleGroupType ogtype;

        // OBSTACLES

        List<Obstacle> obstacles;

        #region Constructor

        public ObstacleGroup(int id, ObstacleGroupType type)
        {
            this.id = id;

            this.ogtype = type;

            obstacles = new List<Obstacle>();
        }

        #endregion

        #region Operations

        public void AddObstacle(int index, Vector2 position)
        {
            obstacles.Add(new Obstacle(index, position));
        }

        public void SetRandomObstacleType()
        {
            // The value is drawn once, outside the loop, so all members get the same type;
            // obstacles added after this call are not updated.
            ObstacleType type = (ObstacleType)Tools.RandomBetween(0, 3);

            // POPULATE

            foreach (Obstacle o in obstacles)
            {
                o.SetType(type, ogtype);
            }
        }
        
        #endregion

        #region Properties

        public int ID
        {
            get { return id; }
        }

        /// <summary>
        /// Returns the live list, so callers can add or remove obstacles directly.
        /// </summary>
        public List<Obstacle> Obstacles
        {
            get { return obstacles; }
        }

        #endregion
    }
}
