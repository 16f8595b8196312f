/*
 * Builds a stage-select map from a Voronoi diagram and extrudes its cells into ProBuilder ground.
 * GenerateVoronoiMap seeds Unity's Random with a fixed value and scatters 500 points in a 20-by-20
 * square. It then bars certain cells and the ring beside them, picks 20 level cells that never
 * touch, and collects the cells around those. GenerateSceneMap reads these lists: level cells
 * become tall trigger slots with a base and stars, their neighbours get props, and the next ring
 * stays low. Pressing R destroys the ground and runs Start again, which reseeds and repeats the
 * same picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HullDelaunayVoronoi.Primitives;
using TowerDefense.Controllers;
using TowerDefense.Hud;
using UnityEngine;
using UnityEngine.ProBuilder;
using UnityEngine.ProBuilder.MeshOperations;
using Random = UnityEngine.Random;

namespace TowerDefense.StageSelect
{
    public class StageSelectGenerator : MonoBehaviour
    {
        [SerializeField] private float _scale = 2;

        private const int NumberOfVertices = 500;
        private const float Size = 10;

        private Voronoi.VoronoiShapes _shapes;
        private List<Voronoi.VoronoiShape> _selectedShapes;
        private List<Voronoi.VoronoiShape> _extremes;
        private List<Voronoi.VoronoiShape> _neighbours;

        private float _time;
        private Voronoi.VoronoiShape _centerShape;
        private List<List<Voronoi.VoronoiShape>> _paths;

        [SerializeField] private Material _ground1Material;
        [SerializeField] private Material _ground2Material;
        [SerializeField] private Material _ground3Material;
        [SerializeField] private GameObject[] _props;
        [SerializeField] private GameObject _base;
        [SerializeField] private GameObject _stars;
        
        private GameObject _groundHolder;

        private void Start()
        {
            // Difficulty is passed on only when a GameInfo object is in the scene; otherwise the
            // call is skipped.
            var gameInfo = FindObjectOfType<GameInfo>();
            if (gameInfo != null)
            {
                 StarsController.SetDifficulty(gameInfo.GetDifficulty());
            }

            GenerateVoronoiMap();
            GenerateSceneMap();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                Reset();
            }
        }

        private void Reset()
        {
            // Destroy waits until the end of the frame, so the old holder briefly coexists with
            // the one Start builds.
            Destroy(_groundHolder);
            Start();
        }

        private void GenerateVoronoiMap()
        {
            var time = Time.realtimeSinceStartup;
            var vertices = new List<Vertex2>();
            Random.InitState(1000000000);

            for (var i = 0; i < NumberOfVertices; i++)
            {
                // Float Random.Range includes both ends, so each coordinate lies in [−10, 10].
                var x = Size * Random.Range(-1.0f, 1.0f);
                var y = Size * Random.Range(-1.0f, 1.0f);
                vertices.Add(new Vertex2(x, y));
            }

            _shapes = new Voronoi.VoronoiShapes(vertices, Size, 1);

            _centerShape = _shapes.GetShapes()[0];
            var min = float.MaxValue;
            foreach (var shape in _shapes.GetShapes())
            {
                var dist = Vector2.Distance(shape.GetCenter(), Vector2.zero);
                if (dist < min)
                {
                    _centerShape = shape;
                    min = dist;
                }
            }
            

            _extremes = new List<Voronoi.VoronoiShape>();
            foreach (var shape in _shapes.GetShapes())
            {
                // A cell is barred when its outline has at least as many points as it has
                // neighbours.
                if (shape.GetLine().Count >= shape.GetNeighbours().Count)
                {
                    _extremes.Add(shape);
                }
            }

            // One pass adds every cell touching a barred cell, widening the band by one ring; a
            // cell can enter twice, and the list is only searched.
            for (var i = 0; i < 1; i++)
            {
                var aux = new List<Voronoi.VoronoiShape>();
                foreach (var shape in _shapes.GetShapes())
                {
                    if (_extremes.Any(a => a.GetNeighbours().Contains(shape)))
                    {
                        aux.Add(shape);
                    }
                }

                _extremes.AddRange(aux);
            }

            _selectedShapes = new List<Voronoi.VoronoiShape>();

            _paths = new List<List<Voronoi.VoronoiShape>>();
            var shapesCopy = _shapes.GetShapes();
            // Each pick is redrawn until it is new, outside the barred band and not touching an
            // earlier pick. The redraw loop has no limit, so the inner cells must leave room for
            // twenty such picks.
            for (var i = 0; i < 20; i++)
            {
                var selectedShape = shapesCopy[Random.Range(0, shapesCopy.Count)];
                while (_selectedShapes.Contains(selectedShape) || _extremes.Contains(selectedShape) || _selectedShapes.Any(a => a.GetNeighbours().Contains(selectedShape)))
                {
                    selectedShape = shapesCopy[Random.Range(0, shapesCopy.Count)];
                }
                _selectedShapes.Add(selectedShape);
            }

            _neighbours = new List<Voronoi.VoronoiShape>();
            // These are cells with a level cell among their neighbours; DrawPolygonOutline tests
            // level cells first, so a cell on both lists is drawn as a level.
            foreach (var shape in shapesCopy)
            {
                if (shape.GetNeighbours().Any(x => _selectedShapes.Contains(x)))
                {
                    _neighbours.Add(shape);
                }
            }

            Debug.Log("Generation took: " + (Time.realtimeSinceStartup - time) + " seconds to complete");
        }

        private List<Voronoi.VoronoiShape> CreatePath(Voronoi.VoronoiShape centerShape, out bool ended)
        {
            var randomShape = centerShape;
            var selectedShapes = new List<Voronoi.VoronoiShape>();
            selectedShapes.Add(randomShape);

            var it = 0;
            while (it < 1000)
            {
                it++;
                foreach (var neighbour in randomShape.GetNeighbours().OrderBy(x => Random.Range(0, int.MaxValue))
                )
                {
                    if (selectedShapes.Contains(neighbour))
                        continue;
                    if (!neighbour.GetNeighbours().Any(x => randomShape != x && selectedShapes.Contains(x)))
                    {
                        selectedShapes.Add(neighbour);
                        randomShape = neighbour;
                        if (!_extremes.Contains(neighbour))
                            break;
                        ended = true;
                        return selectedShapes;
                    }
                }
            }

            ended = false;
            return selectedShapes;
        }

        private void GenerateSceneMap()
        {
            DrawPaths();
            DrawShapes();
        }

        private void DrawPaths()
        {
            var color = 0;
            foreach (var shapes in _paths)
            {
                color++;
            }
        }

        private void DrawShapes()
        {
            _groundHolder = new GameObject();
            _groundHolder.name = "GroundHolder";
            // Every cell gets a GameObject under GroundHolder, but only cells matching a branch in
            // DrawPolygonOutline get geometry.
            foreach (var shape in _shapes.GetShapes())
            {
                DrawPolygonOutline(_groundHolder, shape);
            }
        }

        private void DrawPolygonOutline(GameObject groundHolder, Voronoi.VoronoiShape shape)
        {
            var vertices = shape.GetLine();

            var points = new Vector3[vertices.Count];
            for (var i = 0; i < vertices.Count; i++)
            {
                var vector = vertices[i];
                // The 2D diagram maps onto the XZ ground plane, so with _scale 2 the vertex (2,
                // −3) becomes (4, 0, −6).
                points[i] = new Vector3(vector.x, 0, vector.y) * _scale;
            }

            var obj = new GameObject();
            obj.name = "GroundShape";
            obj.transform.parent = groundHolder.transform;

            var mesh = obj.AddComponent<ProBuilderMesh>();

            // Level cells stand 0.65 to 1 times _scale tall, neighbours 0.4 to 0.65 and the outer
            // ring 0 to 0.3, so with _scale 2 a level cell is 1.3 to 2 tall.
            if (_selectedShapes.Contains(shape))
            {
                var gameHeight = Random.Range(0.65f, 1f) * _scale;
                mesh.CreateShapeFromPolygon(points, gameHeight, false);
                obj.GetComponent<Renderer>().material = _ground2Material;
                var collider = obj.AddComponent<MeshCollider>();
                // Unity only allows a mesh collider to be a trigger when it is convex.
                collider.convex = true;
                collider.isTrigger = true;
                obj.layer = LayerMask.NameToLayer("Slot");
                var levelControl = obj.AddComponent<LevelBase>();

                var bas = Instantiate(_base);
                var star = Instantiate(_stars);

                bas.name = "base";
                // The base sits at the cell's middle on top of the extrusion with the stars 3
                // units above it; the level number is the cell's position in _selectedShapes, 0 to
                // 19.
                bas.transform.position = new Vector3(shape.GetMiddle().x, 0, shape.GetMiddle().y) * _scale + Vector3.up * gameHeight;
                bas.transform.parent = obj.transform;
                star.name = "Level_" + _selectedShapes.IndexOf(shape);
                star.transform.parent = bas.transform;
                star.transform.localPosition = Vector3.up * 3;
                levelControl.SetStars(star.GetComponent<LevelStars>());
                levelControl.SetLevel(_selectedShapes.IndexOf(shape));

                // Removes BaseController from this copy at the end of the frame, while the other
                // components stay.
                Destroy(bas.GetComponent<BaseController>());
            }
            else if (_neighbours.Contains(shape))
            {
                var gameHeight = Random.Range(0.4f, 0.65f) * _scale;
                mesh.CreateShapeFromPolygon(points, gameHeight, false);

                obj.GetComponent<Renderer>().material = _ground1Material;
                CreateProp(shape, gameHeight, obj.transform);
            }
            else if (shape.GetNeighbours().Any(x => _neighbours.Contains(x)))
            {
                var gameHeight = Random.Range(0f, 0.3f) * _scale;
                mesh.CreateShapeFromPolygon(points, gameHeight, false);
                obj.GetComponent<Renderer>().material = _ground3Material;
            }
        }

        /// <summary>
        /// Places one random prop per cell at a random yaw, scaled uniformly by 0.5 to 1, on top of
        /// the cell at its middle; only y rotation is overwritten, so the prefab keeps its x and z.
        /// </summary>
        private void CreateProp(Voronoi.VoronoiShape shape, float y, Transform parent)
        {
            var prop = Instantiate(_props[Random.Range(0, _props.Length)]);
            prop.name = "prop";
            var euler = prop.transform.eulerAngles;
            euler.y = Random.Range(0, 360f);
            var scale = Random.Range(0.5f, 1f);
            prop.transform.localScale = new Vector3(scale, scale, scale);
            prop.transform.eulerAngles = euler;
            prop.transform.position = new Vector3(shape.GetMiddle().x, 0, shape.GetMiddle().y) * _scale + Vector3.up * y;
            prop.transform.parent = parent;
        }

        
    }
}
