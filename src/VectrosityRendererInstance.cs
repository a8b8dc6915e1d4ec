/*
 * Keeps a scene-wide registry of named UI objects and reorders them as siblings, so each one draws
 * in the order the colour wheel definition gives its element type. The static methods find the
 * scene instance lazily and forward register and deregister calls to it. Registering raises a
 * reapply flag. On the next Update, each registered object is found by name, its position and
 * scale are reset, it is grouped by draw index, and its sibling index is set in group order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class VectrosityRendererInstance : MonoBehaviour {
    [SerializeField] public Material               lineMaterial;
    [SerializeField] public Canvas                 canv;

    private bool inited = false;

    // game object names to be drawn on to the vectrosity renderer
    List<VectrosityRenderInfo> gameObjectNames = new List<VectrosityRenderInfo>();
    List<VectrosityRenderInfo> gameObjectNamesRemoved = new List<VectrosityRenderInfo>();

    /// <summary>
    /// When true, the next Update rebuilds the sibling order; it starts true so the first frame
    /// applies it.
    /// </summary>
    [SerializeField] private bool reApplyAll = true;
    

    private static VectrosityRendererInstance instance = null;
    public static VectrosityRendererInstance Get {
        get {
            // For mobile overlapping ad instances or scene unload
            if(instance == null) {
                // The cached reference reads as null after its object is destroyed, so the scene
                // is searched again; the result is still null when no instance exists.
                instance = FindObjectOfType<VectrosityRendererInstance>();
            }
            return instance;
        }
    }

    public static void Init() {

        // Requires an instance to be present in the scene, since Get is dereferenced directly.
        if(Get.inited) {
            return;
        }

        VectorLine.canvas.renderMode = RenderMode.ScreenSpaceCamera;
        VectorLine.canvas.sortingOrder = 1;

        Get.inited = true;
    }

    // Use this for initialization
    void Awake () {
        
    }
	
	void Start () {
        
	}

    void OnDestroy() {
        
    }

    public class VectrosityRenderInfo : IEquatable<VectrosityRenderInfo> {
        public string gameObjectName = string.Empty;
        public WheelElements drawOrderType;
        public Transform targetParent;

        public VectrosityRenderInfo(string gameObjectName, WheelElements drawOrderType, Transform targetParent) {
            this.gameObjectName = gameObjectName;
            this.drawOrderType = drawOrderType;
            this.targetParent = targetParent;
        }

        /// <summary>
        /// Equality compares names only, so List Contains and Remove treat infos with the same name
        /// as one entry even if their draw type or parent differ.
        /// </summary>
        public bool Equals(VectrosityRenderInfo other) {
            if (other == null)
                return false;

            return this.gameObjectName == other.gameObjectName;
        }
    }

    public static void Apply() {
        // Forces a full reorder on the next Update even when the registry is unchanged.
        Get.reApplyAll = true;
    }

    public static void RegisterVectrosityGameObject(VectrosityRenderInfo renderInfo) {
        // Registration is skipped without error when no instance is in the scene.
        if(Get != null)
            Get.RegisterVectrosityRenderableInstance(renderInfo);
    }

    public static void DeRegisterVectrosityGameObject(VectrosityRenderInfo renderInfo) {
        if(Get != null)
            Get.DeRegisterVectrosityRenderableInstance(renderInfo);
    }

    public static void SetVisible(bool setVisible) {
        Get.canv.enabled = setVisible;
    }

    // Update is called once per frame
    void Update () {
        if(reApplyAll) {


            // There is one group per entry in the wheel's draw index table, and a draw index at or
            // beyond this count is dropped.
            List<List<GameObject>> drawOrderDictionaries = new List<List<GameObject>>();
    
            ColorWheelScriptableObject colorWheel = PotionaryGame.GetCircleDefinition();
            
            for(int i = 0; i < colorWheel.wheelElementDrawIndices.Count(); i ++) {
                drawOrderDictionaries.Add(new List<GameObject>());
            }

            for (int i = 0; i < gameObjectNames.Count; i++) {
                // Names not found in the scene are skipped for this pass only.
                GameObject obj = GameObject.Find(gameObjectNames[i].gameObjectName);
                if(obj != null) {
                    RectTransform rectComponenet = obj.GetComponent<RectTransform>();
                    
                    rectComponenet.anchoredPosition = Vector2.zero;
                    rectComponenet.localScale = Vector2.one;

                    // Get the draw index and sort based on this, tag it with the draw order
                    int drawIndex = 0;
                    

                    // Element types missing from the table leave the object out of the reordering.
                    if (colorWheel != null && colorWheel.wheelElementDrawIndices.TryGetValue(gameObjectNames[i].drawOrderType, out drawIndex)) {
                        if (drawIndex < drawOrderDictionaries.Count) {
                            drawOrderDictionaries[drawIndex].Add(obj);
                        }
                    }
                    
                }
            }

            // Sibling indices run across groups: two objects at draw index 0 and one at index 1
            // get siblings 0, 1 and 2.
            int setToDrawOrder = 0;
            for(int i = 0; i < drawOrderDictionaries.Count; i ++) {
                for(int j = 0; j < drawOrderDictionaries[i].Count; j ++) {
                    RectTransform rectComponent = drawOrderDictionaries[i][j].GetComponent<RectTransform>();
                    if(rectComponent != null) {
                        rectComponent.SetSiblingIndex(setToDrawOrder);
                    }
                    // The counter advances even without a RectTransform, so later objects keep
                    // their slot.
                    setToDrawOrder ++;
                }
            }
            

            reApplyAll = false;
        }


    }

    /// <summary>
    /// For objects that want to be drawn by the vectrosity renderer this object is 
    /// attached to, they call this so the draw order is re-applied on update
    /// </summary>
    void RegisterVectrosityRenderableInstance(VectrosityRenderInfo renderInfo) {
        // Duplicate names are ignored, so the first info registered under a name keeps its draw
        // type.
        if(gameObjectNames != null && !gameObjectNames.Contains(renderInfo)) {
            gameObjectNames.Add(renderInfo);
            gameObjectNamesRemoved.Remove(renderInfo);
            reApplyAll = true;
        } else {
        }
    }

    /// <summary>
    /// Takes a previously registered object out of the vectrosity draw ordering
    /// </summary>
    void DeRegisterVectrosityRenderableInstance(VectrosityRenderInfo renderInfo) {
        if(gameObjectNames != null && gameObjectNames.Contains(renderInfo)) {
            gameObjectNames.Remove(renderInfo);
            // Unlike registration, removal does not raise the reapply flag, so the remaining
            // objects keep their current order until something else requests a reapply.
            gameObjectNamesRemoved.Add(renderInfo);
        }
        else {
        }
    }
}
