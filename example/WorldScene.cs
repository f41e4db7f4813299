/*
 * Builds playable arena levels in code. Each Arena call makes an inactive root at the given
 * origin, adds that root to the caller's list, and returns a GameManager.Level. The level holds a
 * grid of target buildings, boundary walls and a spinning windmill, a ring of spawn points, three
 * camera menu points and a roof group listed as hidden objects. NewTarget builds one target: a
 * coloured box with a window, a frozen kinematic Rigidbody and a Target component, and its
 * tutorial flag lets callers outside Arena build tutorial targets. All positions are local to the
 * root and follow from gridSize and spacing.
 */
using System.Collections.Generic;
using UnityEngine;
using static Example.SceneKit;

namespace Example
{
    /// <summary>The city: five elimination arenas, one solo arena and the tutorial street, with blank art.</summary>
    public static class WorldScene
    {
        public const int ArenaCount = 5;
        /// <summary>
        /// The number of spawn points placed on each arena's ring.
        /// </summary>
        public const int SpawnPointCount = 10;

        /// <summary>
        /// NewTarget picks a colour from this palette by the length of the target's name.
        /// </summary>
        private static readonly Color[] buildingColors =
        {
            new Color(0.8f, 0.75f, 0.7f), new Color(0.6f, 0.7f, 0.8f), new Color(0.75f, 0.8f, 0.6f), new Color(0.85f, 0.65f, 0.6f)
        };

        /// <summary>One arena: a grid of targets (some with bobbing icons), static colliders, spawn points facing
        /// the centre, camera menu positions and hidden roofs.</summary>
        public static GameManager.Level Arena(string name, Vector3 origin, int gridSize, float spacing, int index, List<GameObject> roots)
        {
            GameObject root = Root(name);
            root.transform.position = origin;
            // The root is inactive, so the caller uses this list to activate the arena later.
            roots.Add(root);

            GameManager.Level level = new GameManager.Level();
            level.levelName = name;
            level.levelParent = Child(root.transform, "Targets").gameObject;
            // half centres the grid on the root. For example, gridSize 5 and spacing 6 give half
            // 12, so x and z run from -12 to 12.
            float half = (gridSize - 1) * spacing / 2f;
            for (int x = 0; x < gridSize; x++)
            {
                for (int z = 0; z < gridSize; z++)
                {
                    int n = x * gridSize + z;
                    // The heights cycle by n: n 0 to 4 gives 1.5, 3.5, 5.5, 2.5, 4.5, because 7n
                    // mod 5 visits 0, 2, 4, 1 and 3. The % is integer arithmetic done before the
                    // float add.
                    float height = 1.5f + (n * 7 % 5);
                    // Each target is raised by half its height.
                    Vector3 position = new Vector3(x * spacing - half, height / 2f, z * spacing - half);
                    // The eat score grows with height: a 3.5 high target scores 17.5.
                    Target target = NewTarget(level.levelParent.transform, "Target" + n, position, new Vector3(2.5f, height, 2.5f), 5f * height, false);
                    // An icon is added at n 4, 13, 22 and so on, every ninth target starting with
                    // the fifth.
                    if (n % 9 == 4)
                    {
                        GameObject icon = Child(target.transform, "TargetIcon", new Vector3(0f, 1.2f, 0f));
                        icon.transform.localScale = Vector3.one * 0.3f;
                        icon.AddComponent<SpriteRenderer>().sprite = Blank("targetIcon");
                        icon.AddComponent<TargetIcon>();
                    }
                }
            }

            level.levelStaticObjectsParent = Child(root.transform, "StaticObjects").gameObject;
            // The walls sit one spacing beyond the outer row. With half 12 and spacing 6, wall is
            // 18 and each wall is 36 long.
            float wall = half + spacing;
            Box(level.levelStaticObjectsParent.transform, "WallNorth", new Vector3(0f, 1f, wall), new Vector3(wall * 2f, 2f, 1f), Material("wall", Color.gray), true);
            Box(level.levelStaticObjectsParent.transform, "WallSouth", new Vector3(0f, 1f, -wall), new Vector3(wall * 2f, 2f, 1f), Material("wall", Color.gray), true);
            Box(level.levelStaticObjectsParent.transform, "WallEast", new Vector3(wall, 1f, 0f), new Vector3(1f, 2f, wall * 2f), Material("wall", Color.gray), true);
            Box(level.levelStaticObjectsParent.transform, "WallWest", new Vector3(-wall, 1f, 0f), new Vector3(1f, 2f, wall * 2f), Material("wall", Color.gray), true);
            // The windmill sits near the north-east corner, with no collider. rotateObj is the
            // windmill itself, and only the z component of mySpeed is set.
            GameObject mill = Box(level.levelStaticObjectsParent.transform, "Windmill", new Vector3(wall - 2f, 6f, wall - 2f), new Vector3(1f, 4f, 0.2f), Material("windmill", Color.white), false);
            RotateObject rotate = mill.AddComponent<RotateObject>();
            rotate.rotateObj = mill;
            rotate.mySpeed = new Vector3(0f, 0f, 2f);

            level.spawnPointParent = Child(root.transform, "SpawnPoints").transform;
            for (int i = 0; i < SpawnPointCount; i++)
            {
                float angle = 360f * i / SpawnPointCount;
                // The ring has radius half + spacing/2, 15 in the example, and point i sits at
                // i*36 degrees starting from (0,0,-15).
                Vector3 position = Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 0f, -(half + spacing * 0.5f));
                GameObject point = Child(level.spawnPointParent, "SpawnPoint" + i, position);
                // LookRotation(-position) turns each point toward the arena centre. This world
                // rotation matches local space only because the root keeps its default rotation.
                point.transform.rotation = Quaternion.LookRotation(-position);
            }

            level.cameraMenuPositionParent = Child(root.transform, "CameraMenuPositions").transform;
            for (int i = 0; i < 3; i++)
            {
                // The three points run diagonally: with spacing 6 they are (-6,0,-3), the origin
                // and (6,0,3).
                Child(level.cameraMenuPositionParent, "CameraMenuPosition" + i, new Vector3((i - 1) * spacing, 0f, (i - 1) * spacing * 0.5f));
            }

            GameObject roofs = Child(root.transform, "Roofs").gameObject;
            Box(roofs.transform, "Roof0", new Vector3(-spacing, 9f, 0f), new Vector3(6f, 0.5f, 6f), Material("roof", Color.red), false);
            Box(roofs.transform, "Roof1", new Vector3(spacing, 9f, 0f), new Vector3(6f, 0.5f, 6f), Material("roof", Color.red), false);
            // The whole Roofs group is the array's single entry.
            level.hiddenObjectArray = new[] { roofs };
            return level;
        }

        public static Target NewTarget(Transform parent, string name, Vector3 localPosition, Vector3 scale, float eatScore, bool tutorial)
        {
            // For example, "Target12" has 8 characters, which picks palette entry 0.
            Material material = Material(name, buildingColors[name.Length % buildingColors.Length]);
            material.mainTexture = new Texture2D(4, 4) { name = name };
            GameObject go = Box(parent, name, localPosition, scale, material, true);
            GameObject window = Box(go.transform, "Window", new Vector3(0f, 0.2f, 0.51f), new Vector3(0.4f, 0.2f, 0.02f), Material("window", Color.blue), false);
            window.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D(4, 4) { name = "window" };
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            // The body is kinematic with every axis frozen.
            body.constraints = RigidbodyConstraints.FreezeAll;
            Target target = go.AddComponent<Target>();
            target.eatScore = eatScore;
            target.isTutorialTarget = tutorial;
            return target;
        }
    }
}
