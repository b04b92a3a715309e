/*
 * Serializable settings for one camera shot: start and end transforms, delay before the next
 * camera, speed, and an optional player-relative start.
 */
using System;
using UnityEngine;

namespace Types{
    [Serializable]
    public class SceneMovieCameras
    {
        public Transform startPoint;
        public Transform endPoint;
        public float timeToNextCamera;

        /// <summary>
        /// HeaderAttribute only labels the following fields in the inspector.
        /// </summary>
        [HeaderAttribute("Move camera on player")]
        public bool startPointOnPlayer;
        public Vector3 startPointOnPlayerOffset;
        public Vector3 startPointOnPlayerRotation;
        public float cameraSpeed = 0.15f;
    }
}
