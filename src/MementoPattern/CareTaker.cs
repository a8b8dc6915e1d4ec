/*
 * Keeps undo history for registered originators through a single scene CareTaker, which the static
 * methods locate via FindObjectOfType and call into. Each originator gets its own stack of
 * mementos: Record pushes one memento per originator, and Revert pops the newest from each and
 * applies it. A revert then sets scheduleUpdate, so the following LateUpdate calls
 * OriginatorUpdate on every originator. If no CareTaker is in the scene, every static call does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MementoPattern
{
    public class CareTaker : MonoBehaviour
    {

        /// <summary>
        /// When set, LateUpdate calls RevertAllToPrevious, which clears this flag again.
        /// </summary>
        protected bool scheduleRevert = false;
        protected bool scheduleUpdate = false;
        /// <summary>
        /// Register and DeRegister change this list and histories together, so each listed
        /// originator has a history entry. The list order sets the order of recording and
        /// reverting.
        /// </summary>
        protected List<IOriginator> originators = new List<IOriginator>();
        protected Dictionary<IOriginator, List<Memento>> histories = new Dictionary<IOriginator, List<Memento>>();

        #region unity methods

        protected static CareTaker self = null;
        protected static CareTaker Get { get { return GetUnityInstance(self); } }

        protected virtual void Start()
        {
            GetUnityInstance(self);
            Init();
        }

        protected virtual void OnDestroy()
        {
            Clear();
        }

        /// <summary>
        /// Returns the given instance, or, when it is null, the first CareTaker that
        /// FindObjectOfType returns, which may also be null.
        /// </summary>
        static CareTaker GetUnityInstance(CareTaker self)
        {
            if (self == null)
            {
                self = GameObject.FindObjectOfType<CareTaker>();
            }
            return self;
        }
        #endregion
        #region public methods

        /// <summary>
        /// Clear empties the registrations as well as the mementos, so originators must register
        /// again before Record has any effect.
        /// </summary>
        public static void ClearHistory()
        {
            if (Get != null)
            {
                Get.Clear();
            }
        }

        protected virtual void Init()
        {

        }

        protected virtual void Clear()
        {
            originators.Clear();
            histories.Clear();
        }

        public static void RegisterOriginator(IOriginator orig)
        {
            if (Get != null)
            {
                Get.Register(orig);
            }
        }

        public static void DeRegisterOriginator(IOriginator orig)
        {
            if (Get != null)
            {
                Get.DeRegister(orig);
            }
        }
        protected void Register(IOriginator orig)
        {
            // Registering the same originator twice is ignored, so its history is not reset.
            if (Assert && !originators.Contains(orig))
            {
                originators.Add(orig);
                histories.Add(orig, new List<Memento>());
            }
        }

        protected void DeRegister(IOriginator orig)
        {
            // Unknown or null originators are ignored. A known one loses its stored mementos along
            // with its registration.
            if(IsValid(orig) && Assert && originators.Contains(orig))
            {
                originators.Remove(orig);
                List<Memento> history = null;
                if (histories.TryGetValue(orig, out history))
                {
                    if(IsValid(history))
                    {
                        history.Clear();
                    }
                    histories.Remove(orig);
                }
            }
        }

        public static void Record()
        {
            if (Get != null)
            {
                Get.RecordAll();
            }
        }

        public static void Revert()
        {
            if (Get != null)
            {
                Get.RevertAllToPrevious();
            }
        }
        #endregion
        #region private methods


        protected void UpdateOriginators()
        {
            if (Assert)
            {
                for (int i = 0; i < originators.Count; i++)
                {
                    originators[i].OriginatorUpdate();
                }
            }
        }

        protected void RecordMemento(IOriginator orig)
        {
            List<Memento> history = null;
            // Originators without a history entry are skipped. Each Record adds exactly one
            // memento to every registered originator's list.
            if (Assert && histories.TryGetValue(orig, out history) && IsValid(history))
            {
                history.Add(orig.RecordMemento());
            }
        }

        protected void RevertToMemento(IOriginator orig)
        {
            List<Memento> history = null;
            // An originator with an empty history is skipped while the others still revert. For
            // example, if A was recorded twice and B once, two Reverts take A back to its first
            // memento but change B only on the first call.
            if (Assert && histories.TryGetValue(orig, out history) && IsValid(history) && history.Count > 0)
            {
                // The newest memento is applied first and then removed, giving last-in, first-out
                // undo.
                orig.RevertToMemento(Helper.GetLastMember(history));
                Helper.RemoveLastMember(history);
            }
        }

        protected void RecordAll()
        {
            if (Assert)
            {
                for (int i = 0; i < originators.Count; i++)
                {
                    RecordMemento(originators[i]);
                }
            }
        }

        protected void RevertAllToPrevious()
        {
            if (Assert)
            {
                for (int i = 0; i < originators.Count; i++)
                {
                    RevertToMemento(originators[i]);
                }
                // Any pending scheduled revert is cancelled, and a single OriginatorUpdate pass is
                // queued for the next LateUpdate.
                scheduleRevert = false;
                scheduleUpdate = true;
            }
        }
        #endregion

        /// <summary>
        /// The update pass runs before a scheduled revert in the same frame. A revert done here
        /// raises scheduleUpdate again, so its update pass happens on the following frame.
        /// </summary>
        protected void LateUpdate()
        {
            if (scheduleUpdate)
            {
                UpdateOriginators();
                scheduleUpdate = false;
            }
            if (scheduleRevert)
            {
                RevertAllToPrevious();
            }
        }

        protected bool Assert
        {
            get
            {
                return originators != null && histories != null;
            }
        }

        protected bool IsValid(List<Memento> history)
        {
            return history != null;
        }

        protected bool IsValid(IOriginator orig)
        {
            return orig != null;
        }


    }
}
