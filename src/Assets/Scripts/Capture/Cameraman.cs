/*
 * Moves a camera rig by velocity and angular velocity each physics step, keeping the view inside a
 * Bounds box. Awake adopts the scene's main camera as a child, and Initialize creates a camera if
 * none was found and resets motion. FixedUpdate runs Translate, Rotate and Deceleration in that
 * order, so a velocity set by other code is applied for one step before it is damped. Clamp
 * shrinks the bounds by half the visible area, so the screen edges stay inside the bounds and not
 * just the centre.
 */
using UnityEngine;
using System.Collections;

namespace Oblarel.Triangle.Capture
{
    public class Cameraman : MonoBehaviour
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;

        public bool inertia;
        public float deceleration;
        public Bounds bounds;

        public Camera camera;

        protected virtual void Awake()
        {
            // Copies the main camera's pose to the rig first, then parents the camera with a zero
            // local pose. The view therefore does not jump, and later moves of the rig carry the
            // camera with it.
            if (Camera.main != null)
            {
                // Keep current position and rotation.
                transform.position = Camera.main.transform.position;
                transform.rotation = Camera.main.transform.rotation;

                // Move current camera into cameraman.
                camera = Camera.main;
                camera.name = "Camrea";
                camera.tag = "MainCamera";
                camera.transform.SetParent(transform, false);
                camera.transform.localPosition = Vector3.zero;
                camera.transform.localRotation = Quaternion.identity;

                // It will be used for child object's position of canvas.
                camera.transparencySortMode = TransparencySortMode.Orthographic;
            }
        }

        public virtual void Initialize()
        {
            if (camera == null)
            {
                camera = CreateCamera();
            }

            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;

            inertia = true;
            // With deceleration at 0, Deceleration zeroes velocity after every step, so any motion
            // lasts one FixedUpdate until a caller sets a factor such as 0.9.
            deceleration = 0f;
        }

        protected void FixedUpdate()
        {
            Translate();
            Rotate();
            Deceleration();
        }

        protected void Update()
        {
            
        }

        protected virtual void Translate()
        {
            // Finish Calculation. (Optimization)
            if (velocity.magnitude == 0f)
            {
                return;
            }

            // Movement calculation.
            Vector3 position = transform.position;
            position += velocity*Time.fixedDeltaTime;

            // Clamp coordinates to the bounds.
            position = Clamp(position, bounds.min, bounds.max);

            // Apply operation to target object.
            transform.position = position;
        }

        /// <summary>
        /// Needs camera to be set. The frustum height at depth d = |z| is 2·d·tan(fov/2). For
        /// example, z = -10, fov 60 and aspect 16:9 give a height of 11.55 and a width of 20.53, so
        /// bounds x from -20 to 20 allow x in [-9.74, 9.74]. Depth comes from the current
        /// transform, not from _value.
        /// </summary>
        protected Vector3 Clamp(Vector3 _value, Vector3 _min, Vector3 _max)
        {
            float distance, height, width;
            // It will be used in orthographic projection. (to calculate, correct amount along to the aspect)
            Vector3 position = transform.position;
            distance = Mathf.Abs(position.z);
            height = 2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            width = height*camera.aspect;

            _min.x += width/2f;
            _min.y += height/2f;
            _max.x -= width/2f;
            _max.y -= height/2f;

            // Workaround : If thr target bounds smaller than screen bounds.
            if (_min.x > _max.x)
            {
                // When the bounds are narrower than the view on an axis, the rig is pinned to the
                // bounds' centre on that axis.
                _min.x = _max.x = bounds.center.x;
            }
            if (_min.y > _max.y)
            {
                _min.y = _max.y = bounds.center.y;
            }

            _value.x = Mathf.Clamp(_value.x, _min.x, _max.x);
            _value.y = Mathf.Clamp(_value.y, _min.y, _max.y);
            // z is clamped against the unshrunk bounds.
            _value.z = Mathf.Clamp(_value.z, _min.z, _max.z);

            return _value;
        }

        /// <summary>
        /// angularVelocity is never decelerated, so rotation continues until it is set back to
        /// zero.
        /// </summary>
        protected virtual void Rotate()
        {
            // Finish Calculation. (Optimization)
            if (angularVelocity.magnitude == 0f)
            {
                return;
            }

            // Calculate change amount along to the rotation speed.
            transform.eulerAngles += angularVelocity * Time.fixedDeltaTime;
        }

        /// <summary>
        /// Multiplies velocity by the factor each step and snaps it to zero at magnitude 0.01 or
        /// less. For example, factor 0.9 starting from magnitude 1 stops after 44 steps, since
        /// 0.9^44 ≈ 0.0097.
        /// </summary>
        protected virtual void Deceleration()
        {
            velocity *= deceleration;

            // Linear volocity deceleration when deltas less than 0.01f.
            if (velocity.magnitude <= 0.01f)
            {
                velocity = Vector3.zero;
            }
        }

        /// <summary>
        /// Move to the specified position immediately.
        /// </summary>
        /// <param name="_position"></param>
        public void MovePosition(Vector3 _position)
        {
            // Uses the same bounds clamp as movement but leaves velocity unchanged.
            _position = Clamp(_position, bounds.min, bounds.max);

            transform.position = _position;
        }

        /// <summary>
        /// Restarts the shake coroutine by name, so a new call replaces a pending one.
        /// </summary>
        public void Shake(float _intensity)
        {
            StopCoroutine("DoShake");
            StartCoroutine("DoShake", _intensity);
        }

        IEnumerator DoShake(float _intensity)
        {
            // Stops a running shake tween, then yields a frame before adding a new one under the
            // same name.
            iTween.StopByName(gameObject, "Shake");

            yield return null;
            // Offsets the rig's local position by up to the intensity on all three axes for 0.25
            // seconds.
            iTween.ShakePosition(gameObject, iTween.Hash(
                 "name", "Shake",
                 "amount", Vector3.one * _intensity,
                 "islocal", true,
                 "time", 0.25f
                 ));
        }

        /// <summary>
        /// Fallback camera parented to the rig and tagged MainCamera, so Camera.main finds it.
        /// </summary>
        Camera CreateCamera()
        {
            GameObject cameraObject = new GameObject();
            cameraObject.transform.SetParent(transform, false);
            Camera newCamera = cameraObject.AddComponent<Camera>();
            newCamera.name = "Camera";
            newCamera.tag = "MainCamera";
            newCamera.nearClipPlane = 0.01f;
            newCamera.farClipPlane = 1000f;

            return newCamera;
        }
    }
}
