using UnityEngine;
using System.Collections.Generic;
using Castle.Serialization;

namespace Castle {
    public class cuiInputStream : iSerializable {
        private bool recording = false;

        public cuiInputStream() {
            reloadKeyQueue();
            reloadMouseQueue();
        }
        public cuiInputStream(cuiWindowManager_Unity mgr) {
            mgr.OnMouseEvent += OnMouseEvent;
            mgr.OnKeyEvent += OnKeyEvent;
            mgr.OnTouchEvent += OnTouchEvent;
            SourceViewport = mgr.Viewport;
            reloadKeyQueue();
            reloadMouseQueue();
        }

        #region Recording
        public void StartRecording() {
            recording = true;
        }
        public void StopRecording() {
            recording = false;
        }
        private void OnMouseEvent(cuiMouseEvent ev) {
            if(recording)
                EnqueueMouseEvent(ev);
        }
        private int afterKeyEventCount = 0;
        private void OnKeyEvent(cuiKeyEvent ev) {
            if(recording) {
                // trying to weed out the repeated key released calls //
                if(ev.anyKey()) {
                    EnqueueKeyEvent(ev);
                    afterKeyEventCount = 0;
                }
                else if(afterKeyEventCount < 2) {
                    EnqueueKeyEvent(ev);
                    ++afterKeyEventCount;
                }
            }
        }
        private void OnTouchEvent(cuiTouchGroupEvent ev) {
            if(recording) {
                Debug.LogWarning("Not testing touch events yet...");
            }
        }
        #endregion

		public cuiViewport SourceViewport = null;
        public List<cuiMouseEvent> MouseEventsList = new List<cuiMouseEvent>();
        private int MouseEventQueueIndex = 0;
        public void EnqueueMouseEvent(cuiMouseEvent myEvent) {
            // Add the items to the vector in the order the signals are recieved.
            MouseEventsList.Add(new cuiMouseEvent(myEvent));
        }
        public cuiMouseEvent DequeueMouseEvent() {
            // Return the next item in the queue while removing it from the queue.
            if(MouseEventQueueIndex < MouseEventsList.Count) {
                ++MouseEventQueueIndex;
                return MouseEventsList[MouseEventQueueIndex - 1];
            }
            return null;
        }
        public cuiMouseEvent PeekMouseEvent() {
            // Return the next item in the queue without removing it.
            if(MouseEventQueueIndex < MouseEventsList.Count) {
                return MouseEventsList[MouseEventQueueIndex];
            }
            return null;
        }
        public void reloadMouseQueue() {
            MouseEventQueueIndex = 0;
        }

		public List<cuiKeyEvent> KeyEventsList = new List<cuiKeyEvent>();
        private int KeyEventQueueIndex = 0;
        public void EnqueueKeyEvent(cuiKeyEvent myEvent) {
            // Add the items to the vector in the order the signals are recieved.
            KeyEventsList.Add(new cuiKeyEvent(myEvent));
        }
        public cuiKeyEvent DequeueKeyEvent() {
            // Return the next item in the queue while removing it from the queue.
            if(KeyEventQueueIndex < KeyEventsList.Count) {
                ++KeyEventQueueIndex;
                return KeyEventsList[KeyEventQueueIndex - 1];
            }
            return null;
        }
        public cuiKeyEvent PeekKeyEvent() {
            // Return the next item in the queue without removing it.
            if(KeyEventQueueIndex < KeyEventsList.Count) {
                return KeyEventsList[KeyEventQueueIndex];
            }
            return null;
        }
        public void reloadKeyQueue() {
            KeyEventQueueIndex = 0;
        }
    }
}
