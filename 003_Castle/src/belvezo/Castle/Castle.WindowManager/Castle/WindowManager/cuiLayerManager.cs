namespace Castle {
    using System.Collections.Generic;

    /// <summary>
    /// Hands out the Unity layers that Castle renders on, so that each castle camera (and each perspective
    /// game object window) sees only its own windows.  Unity has 32 layers; 0-7 are Unity's own.
    /// DefaultLayer is the layer of the first castle camera, ReserveGOLayer is shared by the game object
    /// windows that asked when no layer was free, the others are withdrawn and deposited back.
    /// </summary>
    public class cuiLayerManager {

        public delegate void LayerRequestDelegate(cuiLayerManager lm, cuiWindowLayer layer);

        private class CastleLayer : cuiWindowLayer {
            private readonly int layer;

            public CastleLayer(int layer) {
                this.layer = layer;
            }

            public int Layer {
                get { return layer; }
            }

            public int LayerCullingMask {
                get { return 1 << layer; }
            }
        }

        private const int FirstCastleLayer = 8;
        private const int ReserveLayerNumber = 30;
        private const int DefaultLayerNumber = 31;

        private static cuiLayerManager inst = null;

        private readonly cuiWindowLayer defaultLayer = new CastleLayer(DefaultLayerNumber);
        private readonly cuiWindowLayer reserveGOLayer = new CastleLayer(ReserveLayerNumber);
        private readonly List<cuiWindowLayer> freeLayers = new List<cuiWindowLayer>();

        protected cuiLayerManager() {
            for (int i = FirstCastleLayer; i < ReserveLayerNumber; i++) {
                freeLayers.Add(new CastleLayer(i));
            }
        }

        private static cuiLayerManager get() {
            if (inst == null) {
                inst = new cuiLayerManager();
            }
            return inst;
        }

        public static cuiWindowLayer DefaultLayer {
            get { return get().defaultLayer; }
        }

        public static cuiWindowLayer ReserveGOLayer {
            get { return get().reserveGOLayer; }
        }

        /// <summary>
        /// takes a free layer; when none is left the default layer is shared.
        /// </summary>
        public static cuiWindowLayer WithdrawCastleLayer() {
            cuiLayerManager lm = get();
            if (lm.freeLayers.Count == 0) {
                return lm.defaultLayer;
            }
            cuiWindowLayer layer = lm.freeLayers[0];
            lm.freeLayers.RemoveAt(0);
            return layer;
        }

        /// <summary>
        /// gives a withdrawn layer back (the default and reserve layers are never pooled).
        /// </summary>
        public static void DepositCastleLayer(cuiWindowLayer layer) {
            cuiLayerManager lm = get();
            if (layer == null || layer == lm.defaultLayer || layer == lm.reserveGOLayer || lm.freeLayers.Contains(layer)) {
                return;
            }
            lm.freeLayers.Add(layer);
        }

        /// <summary>
        /// hands a free layer to the requester right away; false when no layer is free.
        /// </summary>
        public static bool RequestCastleLayer(LayerRequestDelegate receiver) {
            cuiLayerManager lm = get();
            if (lm.freeLayers.Count == 0) {
                return false;
            }
            receiver(lm, WithdrawCastleLayer());
            return true;
        }
    }
}
