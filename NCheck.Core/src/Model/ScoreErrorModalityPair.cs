/*
 * Pairs an integer score with an ErrorModality value so the two travel together. The class is not
 * a data contract and holds both values with no checks.
 */
namespace NCheck.Core.Model
{
    
    /// <summary>
    /// A simple class to distinguish error from a valid scoring value
    /// </summary>
    public class ScoreErrorModalityPair
    {
        private int score;

        private ErrorModality modality;

        /// <summary>
        /// The only constructor takes both values, so every instance starts with a score and
        /// modality supplied by its creator. It assigns through the setters, which stay public, so
        /// the pair can still be changed later.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ScoreErrorModalityPair(int score, ErrorModality modality)
        {
            this.Score = score;
            this.Modality = modality;
        }

        public int Score
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.score;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.score = value;
            }
        }

        public ErrorModality Modality
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.modality;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.modality = value;
            }
        }
    }
}
