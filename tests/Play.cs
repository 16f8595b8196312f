using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TowerDefense.Controllers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game through the host example and plays it with the host's typed commands.
    /// </summary>
    public static class Play
    {
        public static readonly string Prefs = Path.Combine(Path.GetTempPath(), "tower-defense-tests.txt");

        /// <summary>
        /// Boots "Splash" with the saved preferences given as key=value lines.
        /// </summary>
        public static void Boot(int quality = 5, params string[] prefs)
        {
            File.WriteAllLines(Prefs, prefs);
            _exceptions = Engine.Exceptions;
            Host.Program.Boot(quality, Prefs);
        }

        private static int _exceptions;

        /// <summary>
        /// Runs the commands and gives the screen; a script that threw fails the test.
        /// </summary>
        public static string Do(params string[] commands)
        {
            foreach (string command in commands) Host.Program.Do(command);
            Assert.Equal(_exceptions, Engine.Exceptions);
            return Host.Program.Screen();
        }

        /// <summary>
        /// A free-play match on that map, its first frames run.
        /// </summary>
        public static GameController Match(int map, int difficulty)
        {
            Boot();
            Do("type " + map, "press SplashController.StartGame " + difficulty, "frames 2");
            return Find<GameController>();
        }

        /// <summary>
        /// Runs the body with Constants.Campaign.TotalEnemies set low, and puts it back.
        /// </summary>
        public static void WithEnemyTotal(int total, Action body)
        {
            int saved = TowerDefense.Constants.Campaign.TotalEnemies;
            TowerDefense.Constants.Campaign.TotalEnemies = total;
            try
            {
                body();
            }
            finally
            {
                TowerDefense.Constants.Campaign.TotalEnemies = saved;
            }
        }

        public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

        public static T Get<T>(object target, string field)
        {
            FieldInfo f = null;
            for (Type t = target.GetType(); f == null; t = t.BaseType)
                f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            return (T)f.GetValue(target);
        }

        public static string Text(string name) =>
            Do().Split('\n').FirstOrDefault(l => l.StartsWith(name + ": "))?.Substring(name.Length + 2);

        public static int Credits => int.Parse(Text("CreditsText").Split(' ')[1]);

        /// <summary>
        /// The slots (MapGenerator's trigger cells on layer 8) that still hold their prop.
        /// </summary>
        public static Transform[] FreeSlots() =>
            All<MeshCollider>().Where(c => c.gameObject.layer == 8 && c.transform.Find("prop") != null).Select(c => c.transform).ToArray();

        /// <summary>
        /// Turns the game camera with the mouse until its centre ray falls on the slot.
        /// </summary>
        public static void Aim(Transform slot)
        {
            Transform camera = Camera.main.transform;
            Vector3 d = slot.GetComponent<Collider>().bounds.center - camera.position;
            float yaw = Mathf.Rad2Deg * (float)Math.Atan2(d.x, d.z), pitch = -Mathf.Rad2Deg * (float)Math.Asin(d.normalized.y);
            Vector3 now = camera.eulerAngles;
            float dx = ((yaw - now.y) % 360 + 540) % 360 - 180, dy = -(pitch - (now.x > 180 ? now.x - 360 : now.x));
            Do(FormattableString.Invariant($"mouse {dx / 2} {dy / 2}"));
        }

        /// <summary>
        /// Pushes the mouse so that the menu's gathered motion points at tower index i
        /// (TowerMenu.UpdateTower's order).
        /// </summary>
        public static string Pick(int index)
        {
            double angle = (index - 2 - 0.456) / 0.955;
            Do("frames 4");
            Vector3 left = Get<Vector3>(Find<TowerDefense.Menus.TowerMenu>(), "_move");
            return Do(FormattableString.Invariant($"mouse {-5 * Math.Sin(angle) - left.x} {-5 * Math.Cos(angle) - left.y}"));
        }

        /// <summary>
        /// Buys tower i on the slot nearest the base and gives back its component.
        /// </summary>
        public static TowerDefense.Towers.TowerBase Build(int index)
        {
            Vector3 home = Find<BaseController>().transform.position;
            Transform slot = FreeSlots().OrderBy(s => Vector3.Distance(s.position, home)).First(s =>
            {
                Aim(s);
                return Physics.Raycast(new Ray(Camera.main.transform.position, Camera.main.transform.forward), out RaycastHit hit, 1000, 1 << 8) && hit.collider.transform == s;
            });
            Do("button Fire1");
            // A fresh menu's arrow reaches the freeze tower only from another tower.
            if (index == 2) Pick(3);
            if (index != 0) Pick(index);
            Do("button Fire1", "frames 1");
            return All<TowerDefense.Towers.TowerBase>().FirstOrDefault(t => t.transform.parent.parent == slot);
        }
    }
}
