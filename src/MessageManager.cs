/*
 * Turns message requests into entries on a text-box queue. The instance DisplayMessage looks up a
 * message key's text, localises it and upper-cases it. It then passes that text, with its
 * behaviour, size and colour, to the static DisplayMessage, which wraps them in a
 * QueuedMessageInfo and pushes it onto a MessageQueue. The instance is reached statically through
 * Get, which finds it once in the scene and caches it. GetBehaviour lets each queue fetch the
 * animation asset for a behaviour type, loading it lazily from a per-type resource path and then
 * caching it.
 */
using System;

using UnityEngine;


public class MessageManager : MonoBehaviour
{
    [SerializeField]
    private MessageQueue mainMessageQueue;

    [SerializeField]
    private UIMessagesDictionary messages = new UIMessagesDictionary();

    [SerializeField]
    private UIMessageBehaviourPathDictionary messageBehaviourPaths = new UIMessageBehaviourPathDictionary();
    private UIMessageBehaviourDictionary messageBehaviours = new UIMessageBehaviourDictionary();

    /// <summary>
    /// Displays a localised message on the screen using the main message queue.
    /// </summary>
    public void DisplayMessage(Constants.UIMessages textMessage, 
                               Constants.UIMessageBehaviours behaviourType,
                               
                               MessageQueue.UIMessageSizes size = MessageQueue.UIMessageSizes.kNormal,

                               string extra = null, 
                               int colourType = -2)
    {
        string msgToDisplay = null;

        // Either empty value acts as a clear request: all shown and pending messages go and
        // nothing is pushed.
        if ((textMessage == Constants.UIMessages.kEmpty) || (behaviourType == Constants.UIMessageBehaviours.kEmpty))
        {
            ClearMessages();
        }
        else if (messages.TryGetValue(textMessage, out msgToDisplay))
        {
            // Reached only when the key has an entry in messages; a missing key displays nothing.
            // The stored string is a localisation key, replaced here by its translated text.
            msgToDisplay = LocalisedText.GetInstance()[msgToDisplay];

            msgToDisplay = msgToDisplay.ToUpper();

            // The suffix is appended after upper-casing, so it keeps its own case; a null extra
            // adds nothing, e.g. "SCORE" + null gives "SCORE".
            DisplayMessage(msgToDisplay + extra, behaviourType, mainMessageQueue, size, colourType);
        }
    }

    /// <summary>
    /// Shows literal text on the main queue, with no key lookup, localisation or upper-casing.
    /// </summary>
    public void DisplayMessage2(string textMessage,
                                Constants.UIMessageBehaviours behaviourType,

                                MessageQueue.UIMessageSizes size = MessageQueue.UIMessageSizes.kNormal,

                                int colourType = -2)
    {
        DisplayMessage(textMessage, behaviourType, mainMessageQueue, size, colourType);
    }

    /// <summary>
    /// With no queue given nothing is shown. Init is called on every push because it returns at
    /// once after its first run, so a queue whose Start has not run yet can still take messages.
    /// </summary>
    public static void DisplayMessage(string textMessage,
                                     Constants.UIMessageBehaviours behaviourType,

                                     MessageQueue dedicatedQueue = null,

                                     MessageQueue.UIMessageSizes size = MessageQueue.UIMessageSizes.kNormal,
       
                                     int colourType = -2)
    {
        if (dedicatedQueue != null)
        {
            dedicatedQueue.Init();
            dedicatedQueue.Push(new MessageQueue.QueuedMessageInfo(textMessage, behaviourType, size, colourType));
        }
    }

    /// <summary>
    /// Shows a keyed message on the main queue as a game popup at double size; without a main queue
    /// it does nothing.
    /// </summary>
    public void DisplayMainPopup(Constants.UIMessages textMessage, string extra = null, int colourType = -2)
    {
        if (mainMessageQueue != null)
        {
            DisplayMessage(textMessage, Constants.UIMessageBehaviours.kGamePopup, MessageQueue.UIMessageSizes.kDouble, extra, colourType);
        }
    }

    /// <summary>
    /// Returns the animation asset for a behaviour type, or null when none is cached and no path is
    /// registered for it. messageBehaviours is not serialised, so this runtime cache starts empty
    /// and fills on the first request per type.
    /// </summary>
    private MessageScriptableObject GetScriptedBehaviour(Constants.UIMessageBehaviours behaviourType)
    {

        MessageScriptableObject scriptObj = null;

        if (messageBehaviours != null)
        {
            //check if exists
            if (messageBehaviours.TryGetValue(behaviourType, out scriptObj))
            {
                //if so return it
                if (scriptObj != null)
                {
                    return scriptObj;
                }
            }
        }

        //if not, try find it
        string behaviourPath;

        if(messageBehaviourPaths.TryGetValue(behaviourType, out behaviourPath))
        {
            scriptObj = Tools.AssetLoader.GetResource<MessageScriptableObject>(behaviourPath);

            //set it in the dictionary
           if(messageBehaviours == null)
           {
              messageBehaviours = new UIMessageBehaviourDictionary();
           }

            // A cached null is replaced, as Add throws if the key is already present.
            messageBehaviours.Remove(behaviourType);
            messageBehaviours.Add(behaviourType, scriptObj);
        }

        return scriptObj;
    }

    private static MessageManager messageManagerInstance = null;
    /// <summary>
    /// Finds the scene's MessageManager on first use and caches it. Unity's overloaded null check
    /// also treats a destroyed instance as null, so a fresh search runs after that object is gone.
    /// </summary>
    public static MessageManager Get
    {
        get
        {
            if(messageManagerInstance == null)
            {
                messageManagerInstance = FindObjectOfType<MessageManager>();
            }

            return messageManagerInstance;
        }
    }

    /// <summary>
    /// Needs a MessageManager in the scene, as the lookup runs on whatever Get returns.
    /// </summary>
    public static MessageScriptableObject GetBehaviour(Constants.UIMessageBehaviours behaviourType)
    {
        return Get.GetScriptedBehaviour(behaviourType);
    }

    /// <summary>
    /// Clears all active messages instantly.
    /// </summary>
    public void ClearMessages()
    {
        if (mainMessageQueue != null)
        {
            mainMessageQueue.ClearMessageQueue();
        }
    }

}
