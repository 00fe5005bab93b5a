/*
 * Holds one game event: its headline type, continent, company, starting round and duration.
 * Headline and Type read and write the same field, so setting either changes both. Continent and
 * Company are fixed at construction, while the type, round and duration stay writable.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OI2
{
    // class which defines an event
    public class GameEvent
    {
        // private fields
        private int round;
        private int duration;
        private EventType type;
        private ContinentType continent;
        private Company company;

        // constructor
        public GameEvent(EventType headline, ContinentType continent, Company company, int round, int duration)
        {
            // The headline parameter is stored in type, which both Headline and Type expose.
            this.type = headline;
            this.round = round;
            this.duration = duration;
            this.continent = continent;
            this.company = company;
        }

        // properties
        public EventType Headline
        {
            get { return type; }
            set { type = value; }
        }
        public ContinentType Continent
        {
            get { return continent; }
        }
        public Company Company
        {
            get { return company; }
        }
        public EventType Type
        {
            get { return type; }
            set { type = value; }
        }
        public int Round
        {
            get { return round; }
            set { round = value; }
        }
        public int Duration
        {
            get { return duration; }
            set { duration = value; }
        }
    }
}
