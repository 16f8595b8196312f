/*
 * Builds a random level from the seed held by the GameController. 500 points scattered in a square
 * become Voronoi cells, up to five random walks from the cell nearest the origin become enemy
 * paths, and every cell off those paths is extruded into terrain. Start runs GenerateVoronoiMap,
 * which fills the shape, path and selection fields, and then GenerateSceneMap, which reads them to
 * place emitters, the base and the ground. Pressing R picks a new seed, destroys the generated
 * holders and runs Start again.
 */
using System.Collections.Generic;
using System.Linq;
using HullDelaunayVoronoi.Primitives;
using TowerDefense.Controllers;
using TowerDefense.Enemies;
using UnityEngine;
using UnityEngine.Assertions.Must;
using UnityEngine.ProBuilder;
using UnityEngine.ProBuilder.MeshOperations;
using Random = UnityEngine.Random;

namespace TowerDefense.Map {
    public class MapGenerator : MonoBehaviour {
        private const int NumberOfVertices = 500;
        /// <summary>
        /// Points are drawn in a square of half-width Size around the origin, stretched along x by
        /// Ratio; the same values are passed to VoronoiShapes.
        /// </summary>
        private const float Size = 10;
        public const float Ratio = 1;
        private Voronoi.VoronoiShapes _shapes;

        private List<Voronoi.VoronoiShape> _selectedShapes;
        private List<Voronoi.VoronoiShape> _extremes;
        private float _time;
        private Voronoi.VoronoiShape _centerShape;

        private List<List<Voronoi.VoronoiShape>> _paths;

        [SerializeField] private Material _ground1Material;
        [SerializeField] private Material _ground2Material;
        [SerializeField] private Material _ground3Material;
        [SerializeField] private Material _rocksMaterial;
        [SerializeField] private Material _leavesMaterial;
        [SerializeField] private Material _woodMaterial;

        [SerializeField] private GameObject[] _enemies;
        [SerializeField] private GameObject[] _props;
        [SerializeField] private GameObject _base;

        /// <summary>
        /// Sets the number of world units per map unit; map coordinates (x, y) are placed at (x, 0,
        /// y) times this scale.
        /// </summary>
        [SerializeField] private float _scale = 2;

        private GameObject _groundHolder;
        private GameObject _emittersHolder;
        private GameController _gameControl;

        void Start() {
            _gameControl = FindObjectOfType<GameController>();
            GenerateVoronoiMap();
            GenerateSceneMap();
        }

        private void Update() {
            if (Input.GetKeyDown(KeyCode.R)) {
                // Random.Range with int bounds excludes the upper bound, so the new seed falls
                // between 0 and 999999999.
                _gameControl.SetSeed(Random.Range(0, 1000000000));
                Reset();
            }
        }

        /// <summary>
        /// Destroy removes objects at the end of the frame, so the old holders still exist while
        /// Start builds the new ones.
        /// </summary>
        private void Reset() {
            _gameControl.Reset();
            Destroy(_emittersHolder);
            Destroy(_groundHolder);
            Start();
        }

        private void GenerateVoronoiMap() {
            float time = Time.realtimeSinceStartup;
            List<Vertex2> vs = new List<Vertex2>();

            int seed = _gameControl.GetSeed();
            _gameControl.LogEvent("Game", "Map Generation", "Seed " + seed, seed);
            // Seeding here makes the point positions and the walk orders that follow repeat for
            // the same seed.
            Random.InitState(seed);
            for (var i = 0; i < NumberOfVertices; ++i) {
                var x = Size * Random.Range(-1f, 1f) * Ratio;
                var y = Size * Random.Range(-1f, 1f);
                vs.Add(new Vertex2(x, y));
            }

            _shapes = new Voronoi.VoronoiShapes(vs, Size, Ratio);

            // Picks the cell whose center is nearest the origin; on a tie, the first one found is
            // kept.
            _centerShape = _shapes.GetShapes()[0];
            float centerDistance = float.MaxValue;
            foreach (var s in _shapes.GetShapes()) {
                var d = Vector2.Distance(s.GetCenter(), Vector2.zero);
                if (d < centerDistance) {
                    _centerShape = s;
                    centerDistance = d;
                }
            }


            _extremes = new List<Voronoi.VoronoiShape>();
            foreach (var s in _shapes.GetShapes()) {
                // End cells are those whose outline has at least as many points as they have
                // neighbours; paths stop on reaching one.
                if (s.GetLine().Count >= s.GetNeighbours().Count)
                    _extremes.Add(s);
            }

            _selectedShapes = new List<Voronoi.VoronoiShape>();
            _paths = new List<List<Voronoi.VoronoiShape>>();

            int numberOfPaths = 5;
            // Each path is grown independently from the center, so paths may share or cross cells.
            // Walks that never reach an end cell are dropped, so anywhere from zero to five paths
            // survive.
            for (int i = 0; i < numberOfPaths; i++) {
                var selectedShapes = CreatePath(_centerShape, out bool ended);
                if (ended) {
                    selectedShapes.ForEach(x => _selectedShapes.Add(x));
                    _paths.Add(selectedShapes);
                }
            }

            Debug.Log("Generation took: " + (Time.realtimeSinceStartup - time) + " seconds to complete");
        }

        /// <summary>
        /// Grows a path one cell wide by a random walk from centerShape. In each round, the current
        /// cell's neighbours are tried in shuffled order. A neighbour is accepted if it is not in
        /// the path yet and touches no path cell other than the current one, so the path never runs
        /// beside itself. Reaching an end cell sets ended and returns at once. A round with no
        /// acceptable neighbour changes nothing, so a walk stuck in a dead end uses up the 1000
        /// rounds and returns with ended false.
        /// </summary>
        private List<Voronoi.VoronoiShape> CreatePath(Voronoi.VoronoiShape centerShape, out bool ended) {
            var randomShape = centerShape;
            var selectedShapes = new List<Voronoi.VoronoiShape>();
            selectedShapes.Add(randomShape);
            for (int i = 0; i < 1000; ++i) {
                // Sorting by a fresh random key for each neighbour shuffles them, drawing from the
                // seeded generator.
                foreach (var nextShape in randomShape.GetNeighbours().OrderBy(x => Random.Range(0, int.MaxValue))) {
                    if (selectedShapes.Contains(nextShape))
                        continue;

                    var hasOtherPath = nextShape.GetNeighbours().Any(x => randomShape != x && selectedShapes.Contains(x));
                    if (hasOtherPath)
                        continue;

                    selectedShapes.Add(nextShape);
                    randomShape = nextShape;

                    if (_extremes.Contains(nextShape)) {
                        ended = true;
                        return selectedShapes;
                    }

                    break;
                }
            }

            ended = false;
            return selectedShapes;
        }

        private void GenerateSceneMap() {
            DrawPaths();
            DrawShapes();
        }

        /// <summary>
        /// Builds one emitter per path with a continuous Bezier track. The holder sits on the
        /// path's end cell, and its children are added from the end cell back to the center. The
        /// child order that GetPath follows therefore leads enemies toward the center, where the
        /// base is placed.
        /// </summary>
        private void DrawPaths() {
            var pathIndex = 0;
            EnemyEmitter.Reset();
            _emittersHolder = new GameObject();
            _emittersHolder.name = "EmittersHolder";
            foreach (var path in _paths) {
                var holder = new GameObject();
                holder.name = "Emitter_" + pathIndex;
                var emitter = holder.AddComponent<EnemyEmitter>();
                emitter.SetIndex(Random.Range(0, 14));
                
                var enemyIndex = Random.Range(0, _enemies.Length);
                emitter.SetEnemy(_enemies[enemyIndex], enemyIndex * 2f);
                var track = holder.AddComponent<CurveTrackGenerator>();

                track.SetCurveType(CurveTrackGenerator.CurveType.BEZIER_CONTINUOUS);

                var startP = path[path.Count - 1].GetMiddle();
                holder.transform.position = new Vector3(startP.x, 0, startP.y) * _scale;
                holder.transform.parent = _emittersHolder.transform;
                for (var j = path.Count - 1; j >= 0; j--) {
                    var shape = path[j];
                    var position = shape.GetMiddle();
                    var trackPath = new GameObject();
                    trackPath.name = "p" + j;
                    trackPath.transform.parent = holder.transform;
                    trackPath.transform.position = new Vector3(position.x, 0, position.y) * _scale;
                }

                pathIndex++;
            }
        }

        private void DrawShapes() {
            List<GameObject> extremes = new List<GameObject>();
            List<GameObject> centerPieces = new List<GameObject>();

            List<GameObject> leaves = new List<GameObject>();
            List<GameObject> trees = new List<GameObject>();
            List<GameObject> rockBases = new List<GameObject>();

            _groundHolder = new GameObject();
            _groundHolder.name = "GroundHolder";

            foreach (var s in _shapes.GetShapes()) {
                // Path cells get no ground, and the center cell only positions the base. If no
                // path survived, the center is not selected, so it is drawn as ground and the base
                // keeps its position.
                if (!_selectedShapes.Contains(s)) {
                    GroundData data = DrawPolygonOutline(_groundHolder, s);
                    // Type 1 end cells and type 3 inner cells are merged by material below; type 2
                    // cells beside a path stay as separate objects.
                    if (data.type == 1)
                        extremes.Add(data.gameObject);
                    else if (data.type == 3)
                        centerPieces.Add(data.gameObject);

                    if (data.prop != null) {
                        // A prop with children is a tree: its root is merged as wood and each
                        // child as leaves. A prop without children is merged as rock.
                        if (data.prop.transform.childCount > 0) {
                            trees.Add(data.prop);
                            foreach (Transform child in data.prop.transform) {
                                leaves.Add(child.gameObject);
                            }
                        } else {
                            rockBases.Add(data.prop);
                        }
                    }
                } else if (_centerShape == s) {
                    _base.transform.position = new Vector3(s.GetMiddle().x, 0, s.GetMiddle().y) * _scale;
                }
            }

            CombineMeshes(extremes, _ground3Material);
            CombineMeshes(centerPieces, _ground1Material);
            CombineMeshes(rockBases, _rocksMaterial);
            CombineMeshes(leaves, _leavesMaterial);
            CombineMeshes(trees, _woodMaterial);
        }

        /// <summary>
        /// Bakes each object's mesh with its world matrix into one new mesh under the ground
        /// holder, hides the sources at once and then destroys them. Every object must carry a
        /// MeshFilter. The result is always named Combined Extremes, whatever the material.
        /// </summary>
        private void CombineMeshes(List<GameObject> objs, Material material) {
            var combine = new List<CombineInstance>();

            foreach (var obj in objs) {
                var instance = new CombineInstance();
                instance.mesh = obj.GetComponent<MeshFilter>().mesh;
                instance.transform = obj.transform.localToWorldMatrix;
                combine.Add(instance);
                obj.SetActive(false);
            }


            var mesh = new Mesh();
            mesh.CombineMeshes(combine.ToArray());

            GameObject combinedObject = new GameObject("Combined Extremes");
            combinedObject.transform.parent = _groundHolder.transform;
            combinedObject.AddComponent<MeshFilter>().mesh = mesh;
            combinedObject.AddComponent<MeshRenderer>().sharedMaterial = material;

            foreach (var obj in objs) {
                Destroy(obj);
            }
        }

        /// <summary>
        /// Extrudes the cell's outline into a ProBuilder prism whose height depends on the cell.
        /// With _scale 2, end cells rise 1.3 to 2, cells beside a path 0.1 to 0.6, and other cells
        /// 0.8 to 1.3. Returns the type, the ground object and, for inner cells only, the prop that
        /// DrawShapes merges.
        /// </summary>
        private GroundData DrawPolygonOutline(GameObject groundHolder, Voronoi.VoronoiShape shape) {
            var list = shape.GetLine();
            Vector3[] points = new Vector3[list.Count];


            Color c = Color.blue;
            if (_centerShape == shape) {
                c = Color.red;
            } else {
                if (_extremes.Contains(shape)) {
                    c = Color.grey;
                } else {
                    if (_selectedShapes.Contains(shape)) {
                        c = Color.magenta;
                    } else {
                        if (shape.GetNeighbours().Any(x => _selectedShapes.Contains(x))) {
                            c = Color.green;
                        } else {
                            c = Color.blue;
                        }
                    }
                }
            }

            for (var i = 0; i < list.Count; ++i) {
                var point = list[i];
                points[i] = new Vector3(point.x, 0, point.y) * _scale;
            }

            var groundShape = new GameObject();
            groundShape.name = "GroundShape";
            groundShape.transform.parent = groundHolder.transform;

            var mesh = groundShape.AddComponent<ProBuilderMesh>();
            GameObject prop = null;
            int type;
            if (_extremes.Contains(shape)) {
                type = 1;
                var height = Random.Range(0.65f, 1.0f) * _scale;
                AppendElements.CreateShapeFromPolygon(mesh, points, height, false);
                groundShape.GetComponent<Renderer>().material = _ground3Material;
            } else if (shape.GetNeighbours().Any(x => _selectedShapes.Contains(x))) {
                type = 2;
                var height = Random.Range(0.05f, 0.3f) * _scale;
                AppendElements.CreateShapeFromPolygon(mesh, points, height, false);
                groundShape.GetComponent<Renderer>().material = _ground2Material;
                // Cells beside a path get a convex trigger collider on layer 8. Their prop is
                // parented to the ground piece and not returned, so it is not merged and stays its
                // own object.
                var collider = groundShape.AddComponent<MeshCollider>();
                collider.convex = true;
                collider.isTrigger = true;
                groundShape.layer = 8;
                prop = CreateProp(shape, height);
                prop.transform.parent = groundShape.transform;
                prop = null;
            } else {
                type = 3;
                var height = Random.Range(0.4f, 0.65f) * _scale;
                AppendElements.CreateShapeFromPolygon(mesh, points, height, false);
                groundShape.GetComponent<Renderer>().material = _ground1Material;
                prop = CreateProp(shape, height);
                groundShape.transform.parent = groundHolder.transform;
            }
            
            return new GroundData(type, groundShape, prop);
        }

        /// <summary>
        /// Places a random prop prefab at the cell's middle on top of its ground height y, with a
        /// random yaw and a uniform scale between 0.5 and 1.
        /// </summary>
        private GameObject CreateProp(Voronoi.VoronoiShape shape, float y) {
            GameObject instance = Instantiate<GameObject>(_props[Random.Range(0, _props.Length)]);
            instance.name = "prop";
            var eu = instance.transform.eulerAngles;
            eu.y = Random.Range(0f, 360f);
            var size = Random.Range(0.5f, 1f);
            instance.transform.localScale = new Vector3(size, size, size);
            instance.transform.eulerAngles = eu;
            instance.transform.position = new Vector3(shape.GetMiddle().x, 0, shape.GetMiddle().y) * _scale +
                                          Vector3.up * y;
            return instance;
        }
    }
}
