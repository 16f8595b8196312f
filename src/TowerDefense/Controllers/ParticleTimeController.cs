/*
 * Keeps the attached particle system's simulation speed equal to GameController.GameSpeed, which
 * covers particles created after the last speed change. It remembers the speed last applied and
 * updates only when the difference exceeds 0.001. It checks once at Start and then every frame.
 */
using System;
using UnityEngine;

namespace TowerDefense.Controllers
{
    public class ParticleTimeController : MonoBehaviour
    {
        private float _currentSpeed = 1;

        private void Start()
        {
            if (Math.Abs(GameController.GameSpeed - _currentSpeed) > .001f) SetSpeed(GameController.GameSpeed);
        }

        private void Update()
        {
            if (Math.Abs(GameController.GameSpeed - _currentSpeed) > .001f) SetSpeed(GameController.GameSpeed);
        }

        private void SetSpeed(float gameSpeed)
        {
            _currentSpeed = gameSpeed;

            ParticleSystem particleSystem = GetComponent<ParticleSystem>();
            ParticleSystem.MainModule main = particleSystem.main;
            main.simulationSpeed = gameSpeed;
        }
    }
}
