/*
 * Holds the export window's settings as a mutable struct: the aspect-linked Width and Height, the
 * ExportWidth and ExportHeight that are written out, the loop duration in seconds and the chosen
 * dropdown indexes. Setters store values as given with no checks, so the callers keep the ranges
 * and the even sizes. Being a value type, it is copied on assignment; ExportPanel holds it in a
 * field, so its property sets change the stored value itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PicAnimate.WorkingRegion {
    public struct ExportPanelData {
        private int width;
        private int height;
        private int exportWidth;
        private int exportHeight;
        private float loopDuration;
        private int rotationOptionIndex;
        private int fpsOptionIndex;
        private int fileTypeOptionIndex;
        private int frameRateOptionIndex;
        private int codecOptionIndex;

        public int Width {
            get => width;
            set
            {
                width = value ;
            }
        }

        public int Height {
            get => height;
            set
            {
                height = value;
            }
        }
        /// <summary>
        /// Pixel size that is exported; ExportPanel sets a preset's exact size here or, in Custom
        /// mode, an even size.
        /// </summary>
        public int ExportWidth {
            get => exportWidth;
            set
            {
                exportWidth = value ;
            }
        }

        public int ExportHeight {
            get => exportHeight;
            set
            {
                exportHeight = value;
            }
        }
        public float LoopDuration {
            get => loopDuration;
            set
            {
                loopDuration = value;
            }
        }

        public int RotationOptionIndex {
            get => rotationOptionIndex;
            set
            {
                rotationOptionIndex = value;
            }
        }
        public int FpsOptionIndex {
            get => fpsOptionIndex;
            set
            {
                fpsOptionIndex = value;
            }
        }
        public int FileTypeOptionIndex {
            get => fileTypeOptionIndex;
            set
            {
                fileTypeOptionIndex = value;
            }
        }

        public int FrameRateOptionIndex {
            get => frameRateOptionIndex;
            set
            {
                frameRateOptionIndex = value;
            }
        }
        public int CodecOptionIndex {
            get => codecOptionIndex;
            set
            {
                codecOptionIndex = value;
            }
        }
    }
}
