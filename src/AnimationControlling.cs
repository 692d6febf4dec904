/*
 * Switches a character between weapon setups and drives its animator. ChangeWeapon finds the
 * container with the given name, installs its animator controller, shows and re-skins its weapon,
 * re-textures the gloves and hides every other weapon. SetAnimation later uses the remembered name
 * to set animator parameters and snap the weapon to that state's pose. SetTranfsorm is the
 * pose-copying helper both methods use.
 */
using UnityEngine;

public class AnimationControlling : MonoBehaviour
{
    [System.Serializable]
    public class AnimatiomContainer
    {
        public string name;
        public GameObject weapon_object;
        public Renderer[] weapon_rederers;
        public Transform idle_transform;
        public Transform run_transform;
        public Transform jump_transform;
        public Transform death_transform;

        public RuntimeAnimatorController animController;
    }
    /// <summary>
    /// Indexed by knifeID in ChangeWeapon, just as gloves_textures is indexed by glovesID, so both
    /// ids must lie within these arrays.
    /// </summary>
    public Material[] knife_materials;
    public Texture[] gloves_textures;
    public Renderer main_renderer;
    public Animator myAnim;

    public AnimatiomContainer[] MainAnimators;

    /// <summary>
    /// SetAnimation finds its container by this name, so it only acts after ChangeWeapon has stored
    /// a name that matches a container.
    /// </summary>
    public string changedWeapon;

    public void ChangeWeapon(string weapname,int knifeID, int glovesID)
    {
        changedWeapon = weapname;
        for (int a = 0; a < MainAnimators.Length; a++)
        {
            // Every container is visited: a matching one is set up and every other weapon object
            // is deactivated.
            if (MainAnimators[a].name == weapname)
            {
                myAnim.runtimeAnimatorController = MainAnimators[a].animController;
                MainAnimators[a].weapon_object.SetActive(true);
                for(int b =0;b < MainAnimators[a].weapon_rederers.Length; b++)
                {
                    MainAnimators[a].weapon_rederers[b].material = knife_materials[knifeID];
                }
                // The materials are read as an array, slot 1 is replaced by a copy that carries
                // the gloves texture, and the array is assigned back, so the renderer needs at
                // least two materials.
                Material[] mats = main_renderer.materials;
                mats[1] = new Material(mats[1]);
                mats[1].SetTexture("_MainTex", gloves_textures[ glovesID]);
                main_renderer.materials = mats;
                SetTranfsorm(MainAnimators[a].weapon_object.transform, MainAnimators[a].idle_transform);
            }
            else
            {
                MainAnimators[a].weapon_object.SetActive(false);
            }
        }
    }

    public void SetAnimation(string animName)
    {
        for (int a = 0; a < MainAnimators.Length; a++)
        {
            if (MainAnimators[a].name == changedWeapon)
            {
                // Run and death are bools, while jump is a trigger, so jump fires once and leaves
                // the run flag as it was.
                switch (animName)
                {
                    case "idle":
                        myAnim.SetBool("run", false);
                        myAnim.SetBool("death", false);
                        SetTranfsorm(MainAnimators[a].weapon_object.transform, MainAnimators[a].idle_transform);
                        break;
                    case "run":
                        myAnim.SetBool("run", true);
                        myAnim.SetBool("death", false);
                        SetTranfsorm(MainAnimators[a].weapon_object.transform, MainAnimators[a].run_transform);
                        break;
                    case "jump":
                        myAnim.SetTrigger("jump");
                        myAnim.SetBool("death", false);
                        SetTranfsorm(MainAnimators[a].weapon_object.transform, MainAnimators[a].jump_transform);
                        break;
                    case "death":
                        myAnim.SetBool("death", true);
                        myAnim.SetBool("run", false);
                        SetTranfsorm(MainAnimators[a].weapon_object.transform, MainAnimators[a].death_transform);
                        break;
                    default:
                        Debug.Log("NoSuchAnimation");
                        break;
                }
                // Stops at the first container whose name matches the current weapon.
                break;
            }
        }
    }

    /// <summary>
    /// Copies the world position and rotation but only the local scale from the pose transform.
    /// </summary>
    private void SetTranfsorm(Transform mainTarget, Transform changeTarget)
    {
        mainTarget.transform.position = changeTarget.position;
        mainTarget.transform.rotation = changeTarget.rotation;
        mainTarget.localScale = changeTarget.localScale;


    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
