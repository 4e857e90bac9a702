/*
 * An opening clip played once, followed by a loop clip. Either clip may be null, and a null clip
 * counts as zero length, so TotalLength is simply the sum of the two.
 */
using UnityEngine;

namespace LanleVan.Framework.Sound {
    public struct MusicSequence {
        public AudioClip opening;
        public AudioClip loop;

        public float OpeningLength {
            get {
                if (opening == null)
                    return 0;
                return opening.length;
            }
        }

        public float LoopLength {
            get {
                if (loop == null)
                    return 0;
                return loop.length;
            }
        }

        public float TotalLength {
            get {
                return OpeningLength + LoopLength;
            }
        }

        public MusicSequence(AudioClip opening, AudioClip loop) {
            this.opening = opening;
            this.loop = loop;
        }

        /// <summary>
        /// Returns false for anything that is not a MusicSequence. Otherwise it returns true only
        /// when both clip references match, including the case where both openings are null.
        /// </summary>
        public bool HasSameClips(object other) {
            if (!(other is MusicSequence))
                return false;

            MusicSequence otherSeq = (MusicSequence)other;
            return ((opening == otherSeq.opening) && (loop == otherSeq.loop));
        }
    }
}
