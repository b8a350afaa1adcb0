/*
 * Wraps an orthographic Unity camera, taken from the game object pool and parented under the GUI
 * home, that renders one window layer for a 3D ortho window manager. The constructor sets the
 * projection, full-screen rect, depth-only clearing and position, then assigns the layer, which
 * sets the camera's layer and culling mask. setOrdererWindowList hands over a window list and
 * points each anchored window's anchor back at this camera, and updateCameraPosition recomputes
 * zoom and position from a viewport. Dispose returns the camera to the pool and the layer to the
 * layer manager.
 */
namespace Castle {
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Castle.Units;

    public class cuiWindowManagerCamera  : IDisposable {

        private cuiWindowManager_Unity3DOrtho windowManager;
        public readonly GameObject guiCamera;
        private LinkedList<cuiWindow> myWindows;
        /// <summary>
        /// When this is null, the CastleLayer getter falls back to the window manager's layer.
        /// </summary>
        private cuiWindowLayer castleLayer = cuiLayerManager.DefaultLayer;
        private float depth = 100;

        public cuiWindowManagerCamera(GameObject guiHome, cuiWindowManager_Unity3DOrtho mgr, cuiWindowLayer layer) {
            windowManager = mgr;
            guiCamera = cauGameObjectPool.Withdraw("Castle.Camera");
            guiCamera.AddComponent(typeof(Camera));

            guiCamera.GetComponent<Camera>().orthographic = true;
            guiCamera.GetComponent<Camera>().orthographicSize = 0.5f;
            guiCamera.GetComponent<Camera>().farClipPlane = 50.0f;
            guiCamera.GetComponent<Camera>().nearClipPlane = 1.0f;
            guiCamera.GetComponent<Camera>().rect = cameraRect;
            // Only the depth buffer is cleared, so the output of cameras with lower depth stays
            // visible underneath this one.
            guiCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
            guiCamera.transform.parent = guiHome.transform;
            guiCamera.transform.localPosition = cameraPos;

            // Set before naming because the name uses the layer number; myWindows is still null
            // here, so no anchors are touched yet.
            CastleLayer = layer;
            guiCamera.name = "Castle.Camera"+CastleLayer.Layer;

            updateCameraDepth();
        }


        private static Rect cameraRect = new Rect(0f, 0f, 1f, 1f);
        private static Vector3 cameraPos = new Vector3(0, 0, -50);

        #region IDisposable implementation
        public void Dispose() {
            cauGameObjectPool.DestroyThis(guiCamera);
            if (castleLayer != null) {
                cuiLayerManager.DepositCastleLayer(castleLayer);
            }
        }
        #endregion

        public cuiWindowLayer CastleLayer {
            get {
                if (castleLayer == null)
                    return windowManager.CastleLayer;
                return castleLayer;
            }
            set {
                castleLayer = value;
                updateCameraLayer();
            }
        }

        public bool Enable {
            get {
                return guiCamera.GetComponent<Camera>().enabled;

            }
            set {
                guiCamera.GetComponent<Camera>().enabled = value;

            }
        }

        public float Depth {
            get {
                return depth;

            }
            set {
                depth = value;
                updateCameraDepth();

            }
        }

        public void updateCameraPosition(cuiViewport sender) {
            if (guiCamera != null && guiCamera.GetComponent<Camera>() != null && sender!=null) {
                // Zoom divides the half-height: zoom 2 gives 0.25, so content appears twice as
                // large.
                guiCamera.GetComponent<Camera>().orthographicSize = 0.5f / sender.ViewportZoomFactor;

                Vector2f position = new Vector2f();
                // Offset of the centre from mid-resolution, scaled by aspect because orthographic
                // units follow height: centre x 1440 of 1920 on 1920x1080 gives 0.25 * 1.778 ≈
                // 0.444.
                position.x = (((float)sender.CastleSpaceCenter.x / (float)sender.Resolution.x) - 0.5f) * ((float)sender.ScreenSize.x / (float)sender.ScreenSize.y);
                // Y is flipped: centre y 270 of 1080 gives 810/1080 - 0.5 = 0.25.
                position.y = ((float)sender.ScreenSize.y - (float)sender.CastleSpaceCenter.y) / sender.ScreenSize.y - 0.5f;

                // The camera moves back further as the window stack deepens, by total depth times
                // the per-window increment.
                guiCamera.transform.localPosition = new Vector3(position.x, position.y, -5f + -1 * (float)windowManager.TotalWindowDepth * windowManager.CASTLE_DEPTH_INCREMENT);

            }


        }

        private void updateCameraLayer() {
            guiCamera.layer = CastleLayer.Layer;
            guiCamera.GetComponent<Camera>().cullingMask = CastleLayer.LayerCullingMask;

            if (myWindows != null) {
                for (LinkedListNode<cuiWindow> node = myWindows.First; node != null; node = node.Next) {
                    // Only anchored windows that have an anchor are moved onto the camera's layer.
                    if (node.Value is cuiAnchoredWindow && ((cuiAnchoredWindow)node.Value).Anchor != null) {
                        ((cuiAnchoredWindow)node.Value).Anchor.Layer = CastleLayer.Layer;
                    }
                }
            }
        }

        /// <summary>
        /// Unity draws cameras with higher depth later, on top.
        /// </summary>
        private void updateCameraDepth() {
            guiCamera.GetComponent<Camera>().depth = depth;
        }

        public void setOrdererWindowList(LinkedList<cuiWindow> windows) {
            myWindows = windows;
            if (myWindows != null) {
                for (LinkedListNode<cuiWindow> node = myWindows.First; node != null; node = node.Next) {
                    if (node.Value is cuiAnchoredWindow && ((cuiAnchoredWindow)node.Value).Anchor != null) {
                        ((cuiAnchoredWindow)node.Value).Anchor.WindowManagerCamera = this;
                    }
                }
            }

        }
    }
}
