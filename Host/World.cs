/*
 * Reads the world file into NationData records, one per line that is neither blank nor starting
 * with #, then makes every land and sea link mutual. Direction turns a latitude and longitude into
 * the unit vector used to place nations and build the lookup texture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>One nation of the world file.</summary>
    public class NationData
    {
        public string Name, Group, Alliance, City;
        public float Latitude, Longitude;
        public int[] Rockets;
        public int Population;
        public readonly List<string> Neighbours = new List<string>(), SeaBridges = new List<string>();

        /// <summary>
        /// Unit vector of the latitude/longitude in the globe's frame, the inverse of RaycastHit.textureCoord:
        /// u = 0.5 + atan2(z, x) / 2π, v = 0.5 + asin(y) / π.
        /// </summary>
        public Vector3 Direction { get { return World.Direction(Latitude, Longitude); } }
    }

    /// <summary>The world file: one nation a line, neighbours made mutual.</summary>
    public class World
    {
        public readonly List<NationData> Nations = new List<NationData>();

        public static World Load(string file)
        {
            World w = new World();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                // Fields are separated by spaces or tabs: name, group, alliance, latitude,
                // longitude, comma-separated rocket counts, city, population, then an optional
                // link list. A line with fewer than eight fields throws.
                string[] c = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                NationData n = new NationData
                {
                    Name = c[0], Group = c[1], Alliance = c[2],
                    Latitude = float.Parse(c[3], CultureInfo.InvariantCulture),
                    Longitude = float.Parse(c[4], CultureInfo.InvariantCulture),
                    Rockets = c[5].Split(',').Select(int.Parse).ToArray(),
                    City = c[6], Population = int.Parse(c[7])
                };
                // "-" means no links. A leading ~ marks a sea bridge, so "A,~B" adds A as a
                // neighbour and B as a sea bridge.
                if (c.Length > 8 && c[8] != "-")
                    foreach (string nb in c[8].Split(','))
                        (nb.StartsWith("~") ? n.SeaBridges : n.Neighbours).Add(nb.TrimStart('~'));
                w.Nations.Add(n);
            }
            // Runs after every line is read: when X lists Y, Y gets X added once. Get throws for a
            // listed name that has no line of its own.
            foreach (NationData n in w.Nations)
            {
                foreach (string nb in n.Neighbours) AddOnce(w.Get(nb).Neighbours, n.Name);
                foreach (string nb in n.SeaBridges) AddOnce(w.Get(nb).SeaBridges, n.Name);
            }
            return w;
        }

        public NationData Get(string name)
        {
            // A linear search by exact name; the first match wins.
            NationData n = Nations.Find(x => x.Name == name);
            if (n == null) throw new ArgumentException("no nation " + name + " in the world file");
            return n;
        }

        static void AddOnce(List<string> list, string name)
        {
            if (!list.Contains(name)) list.Add(name);
        }

        public static Vector3 Direction(float latitude, float longitude)
        {
            double lat = latitude * Math.PI / 180, lon = longitude * Math.PI / 180;
            // Latitude 0, longitude 0 gives (1, 0, 0); longitude 90 gives (0, 0, 1); latitude 90
            // gives (0, 1, 0).
            return new Vector3((float)(Math.Cos(lat) * Math.Cos(lon)), (float)Math.Sin(lat), (float)(Math.Cos(lat) * Math.Sin(lon)));
        }
    }
}
