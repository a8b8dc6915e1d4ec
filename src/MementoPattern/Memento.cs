/*
 * Abstract base for saved states that stores an integer type tag and the Time.frameCount at which
 * it was created.
 */
using UnityEngine;

namespace MementoPattern
{
    public abstract class Memento
    {
        int myType = Helper.ToInt(Constants.MementoType.kNone);
        /// <summary>
        /// The only constructor overwrites both fields, so every subclass instance holds the frame
        /// of its own creation.
        /// </summary>
        protected int frameCount = -1;

        public Memento(int memType)
        {
            myType = memType;
            frameCount = Time.frameCount;
        }

        public int MyType { get { return myType; } }
        public int FrameCount { get { return frameCount; } }
    }
}
