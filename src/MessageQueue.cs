/*
 * Shows text messages on labels taken from a pool, spacing out the ones that arrive while others
 * are visible. Push shows a message at once when no label is active. Otherwise it queues the
 * message and starts a single draining coroutine, guarded by messageQueueLocked, that shows each
 * queued message after a short delay. Every shown label is tracked in textBoxes and goes back to
 * the pool through a timer, or at once when the duration is zero. ClearMessageQueue stops all
 * coroutines and returns every label; it also runs on destroy.
 */
using System;

using UnityEngine;
using System.Collections;

using System.Collections.Generic;

/// <summary>
/// Handles the queued display of text messages to the player.
/// </summary>
public class MessageQueue: MonoBehaviour
{
    
    [SerializeField]
    MessagePool pool;

    /// <summary>
    /// Labels currently taken from the pool; Push treats a zero count as the queue being empty.
    /// </summary>
    private List<UIText> textBoxes = new List<UIText>();

    private Queue<QueuedMessageInfo> delayedTextQueue = new Queue<QueuedMessageInfo>();

    public bool IsEmpty()
    {
        return textBoxes.Count == 0;
    }

    /// <summary>
    /// True while a PushMessageDelay coroutine is draining delayedTextQueue, so only one drain runs
    /// at a time.
    /// </summary>
    private bool messageQueueLocked = false;
    public bool IsMessageQueueLocked
    {
        get { return this.messageQueueLocked; }
    }


    [SerializeField]
    private float simultaneousPushPopDelay = 0.1f;

    /// <summary>
    /// Lets Init run its body only once, though both Start and MessageManager call it before
    /// pushes.
    /// </summary>
    private bool inited = false;

    /// <summary>
    /// Zero means not yet read; it is set from the first label that receives text.
    /// </summary>
    private int defaultFontSize;

    #region initialisation
    void Start()
    {
        Init();
    }

    void OnDestroy()
    {
        ClearMessageQueue();
    }

    public void Init()
    {
        if (inited)
        {
            return;
        }
        
        messageQueueLocked = false;
        inited = true;
    }

    #endregion

    #region text queue management

    #region push
    public void Push(QueuedMessageInfo info)
    {
        // A label is already showing, so this message waits its turn in delayedTextQueue.
        if (!IsEmpty())
        {
            {
                delayedTextQueue.Enqueue(info);//add to queue

                if (!messageQueueLocked)
                {
                    // Coroutines cannot start on an inactive object, so the message then stays
                    // queued with no drain until a later push while active, or a clear.
                    if (gameObject.activeInHierarchy && gameObject.activeSelf)
                    {
                        StartCoroutine(PushMessageDelay(simultaneousPushPopDelay));//add new part to the queue

                        messageQueueLocked = true;
                    }
                }
            }
        }
        else
        {
            // When the object is inactive and no label shows, the message is dropped.
            if (gameObject.activeInHierarchy && gameObject.activeSelf)
            {
                StartCoroutine(PushMessageCorout(info));
            }
        }
    }

    private IEnumerator PushMessageCorout(QueuedMessageInfo info)
    {
        IPoolable<UIText> textBox = pool.GetItem(this.transform, Vector3.zero, Vector3.one);

        // Added before the first yield, which runs synchronously inside StartCoroutine, so a
        // second Push in the same frame already sees a label and queues its message.
        textBoxes.Add(textBox.Item);

        yield return null;

        if(PotionaryGame.IsValidColour(info.ColourType))
        {
            textBox.Item.ApplySpecialColour(PotionaryGame.GetColourForType(info.ColourType));
        }

        MessageScriptableObject mso = MessageManager.GetBehaviour(info.BehaviourType);

        textBox.Item.ApplyBehaviour(mso, true);

        yield return null;

        if ((textBox.Item != null) && (info.Text != null) && (info.Text.Length > 0) && gameObject.activeInHierarchy && gameObject.activeSelf)
        {
            textBox.Item.SetText(info.Text);
            // The label's own maximum size, read from the first label shown, is the default.
            if (defaultFontSize == 0)
                defaultFontSize = textBox.Item.ResizeTextMaxSize;
            // Scaled from the captured default, e.g. 40 * 1 rounds to 40; SwitchSizes returns 1
            // for every size, so the result equals the default.
            textBox.Item.ResizeTextMaxSize = Mathf.RoundToInt(defaultFontSize * SwitchSizes(info.Size));

            // A non-positive duration hands the label straight back to the pool instead of timing
            // it.
            if ((maxMessageDuration > 0f) && gameObject.activeInHierarchy && gameObject.activeSelf)
            {
                StartCoroutine(GameStateTextTimedDisplay(maxMessageDuration));
            }
            else
            {
                ClearTextBox(textBox.Item);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Synchronous form used by the drain coroutine, with the same styling. Here the label is added
    /// after styling, and a label with empty text is returned to the pool at once.
    /// </summary>
    private void PushMessage(QueuedMessageInfo info)
    {
        IPoolable<UIText> textBox = pool.GetItem(this.transform, Vector3.zero, Vector3.one);

        if (PotionaryGame.IsValidColour(info.ColourType))
        {
            textBox.Item.ApplySpecialColour(PotionaryGame.GetColourForType(info.ColourType));
        }

        MessageScriptableObject mso = MessageManager.GetBehaviour(info.BehaviourType);

        textBox.Item.ApplyBehaviour(mso, true);

        textBoxes.Add(textBox.Item);

        if (textBox.Item != null)
        {
            if ((info.Text != null) && (info.Text.Length > 0) && gameObject.activeInHierarchy && gameObject.activeSelf)
            {
                textBox.Item.SetText(info.Text);
                if (defaultFontSize == 0)
                    defaultFontSize = textBox.Item.ResizeTextMaxSize;
                textBox.Item.ResizeTextMaxSize = Mathf.RoundToInt(defaultFontSize * SwitchSizes(info.Size));

                if (maxMessageDuration > 0f)
                {
                    StartCoroutine(GameStateTextTimedDisplay(maxMessageDuration));
                }
                else
                {
                    ClearTextBox(textBox.Item);
                }

                return;
            }

            ClearTextBox(textBox.Item);
        }
    }

    private IEnumerator PushMessageDelay(float delay)
    {
        // The count is checked again on each pass, so messages pushed during the drain are shown
        // by this same coroutine. E.g. three queued messages with a 0.1 s delay appear about 0.1,
        // 0.2 and 0.3 s after it starts.
        while (delayedTextQueue.Count > 0)
        {
            yield return new WaitForSeconds(delay);

            PushMessage(delayedTextQueue.Dequeue());
        }

        // Unlocked only once the queue is empty, so the next push made while labels show starts a
        // new drain.
        messageQueueLocked = false;
    }


    [SerializeField]
    private float maxMessageDuration = 3f;

    /// <summary>
    /// The timer holds no reference to the label it was started for; after the wait it clears
    /// whatever Helper.GetFirstMember takes from textBoxes.
    /// </summary>
    private IEnumerator GameStateTextTimedDisplay(float duration)
    {
        yield return new WaitForSeconds(duration);

        ClearTextBox(Helper.GetFirstMember<UIText>(textBoxes));
    }

    /// <summary>
    /// Blanks the text before handing the label back, so a reused label starts empty; null is
    /// ignored.
    /// </summary>
    private void ClearTextBox(UIText toClear)
    {
        if (toClear != null)
        {
            toClear.SetText(System.String.Empty);
            pool.ReturnItem(toClear);
            textBoxes.Remove(toClear);
        }
    }

    #endregion
    public void ClearMessageQueue()
    {
        // Stopped first so that no pending drain or timer touches labels after they go back to the
        // pool.
        StopAllCoroutines();


        for (int i = 0; i < textBoxes.Count; i++)
        {
            pool.ReturnItem(textBoxes[i]);
        }
        textBoxes.Clear();

        delayedTextQueue.Clear();

        messageQueueLocked = false;
    }


    /// <summary>
    /// Factor applied to defaultFontSize; every case returns 1.
    /// </summary>
    private float SwitchSizes(UIMessageSizes size)
    {
        switch (size)
        {

            case UIMessageSizes.kNormal:
                return 1f;
            case UIMessageSizes.kHalf:
                return 1f;
            case UIMessageSizes.kDouble:
                return 1f;
            default:
                return 1f;
        }
    }
    /// <summary>
    /// kHalf is declared first, so it is the value an unset field of this type holds.
    /// </summary>
    public enum UIMessageSizes
    {
        kHalf, kNormal, kDouble
    }

    /// <summary>
    /// Immutable record of one push: text, behaviour type, size and colour index. -2 is the default
    /// colour index, and a colour is applied only when PotionaryGame.IsValidColour accepts it.
    /// </summary>
    public class QueuedMessageInfo
    {
        private string text;
        private Constants.UIMessageBehaviours behaviourType;
        private UIMessageSizes size;
        private int colourType = -2;

        public QueuedMessageInfo(string text, Constants.UIMessageBehaviours behaviourType, UIMessageSizes size, int colourType = -2)
        {
            this.text = text;
            this.behaviourType = behaviourType;
            this.size = size;
            this.colourType = colourType;
        }

        public string Text
        {
            get { return this.text; }
        }

        public Constants.UIMessageBehaviours BehaviourType
        {
            get { return this.behaviourType; }
        }

        public UIMessageSizes Size
        {
            get { return this.size; }
        }

        public int ColourType
        {
            get { return this.colourType; }
        }
    }

    #endregion
}
