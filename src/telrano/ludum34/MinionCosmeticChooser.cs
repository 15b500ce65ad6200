/*
 * Dresses a minion in one look picked at random when it wakes, and swaps its materials for
 * outlined copies while it is the leader. ApplyCosmetic hides every hair, hat and nose object,
 * shows the ones the chosen entry names, gives them shared materials and records the hat choice in
 * myHatMesh. ConvertThisMinionInHead copies the body and hat materials once per look, sets an
 * outline on the copies and puts them on the renderers, saving the shared ones first.
 * ConvertThisMinionInNormal puts those saved materials back. Weapons are set apart from the look
 * by ApplyWeapon.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

namespace telrano.ludum34
{
    public class MinionCosmeticChooser : MonoBehaviour
    {
        /// <summary>
        /// One look, set up in the Inspector; each enum field picks objects or materials below
        /// through a switch in ApplyCosmetic.
        /// </summary>
        [System.Serializable]
        public class MinionCosmetic
        {
            /// <summary>
            /// Unity stores enum fields as their integer values, so reordering or inserting members
            /// in any of these enums changes looks already set in the Inspector.
            /// </summary>
            public enum CharacterTexture
            {
                minion_01,
                minion_02,
                minion_03,
                minion_04,
                minion_05
            }

            public CharacterTexture characterTexture;

            public enum HairMesh
            {
                hair_01,
                hair_02,
                hair_03,
                hair_04,
                hair_05
            }

            public HairMesh hairMesh;

            public enum HairTexture
            {
                hair_01
            }

            public HairTexture hairTexture;

            public enum HatMesh
            {
                none,
                hat,
                beret,
                hood,
                hatRobin,
                helmetRound,
                hatCone,
                helmetCool,
                hatBard,
            }

            public HatMesh hatMesh;

            public enum HatTexture
            {
                hats_01,
                hats_02
            }

            public HatTexture hatTexture;

            public enum NoseMesh
            {
                nose_01,
                nose_02,
                nose_03,
                nose_04,
                nose_05
            }

            public NoseMesh noseMesh;

            public enum NoseTexture
            {
                red,
                yellow,
                brown,
                blue
            }

            public NoseTexture noseTexture;

            public enum Weapon
            {
                torch,
                scythe,
                trident
            }

            public Weapon weapon;
        }

        /// <summary>
        /// Pool of looks that Awake picks from, so it needs at least one entry.
        /// </summary>
        public List<MinionCosmetic> minionCosmetics = new List<MinionCosmetic>();

        /// <summary>
        /// Body renderer; its material comes from characterTexture, and it is the renderer outlined
        /// for the head.
        /// </summary>
        public SkinnedMeshRenderer minionBase;

        public Material baseMat_01;
        public Material baseMat_02;
        public Material baseMat_03;
        public Material baseMat_04;
        public Material baseMat_05;

        public GameObject hair_01;
        public GameObject hair_02;
        public GameObject hair_03;

        public Material hairMat_01;
        public Material hairMat_02;

        public GameObject hat;
        public GameObject beret;
        public GameObject hood;
        public GameObject hatRobin;
        public GameObject helmetRound;
        public GameObject hatCone;
        public GameObject helmetCool;
        public GameObject hatBard;

        public Material hatMat_01;
        public Material hatMat_02;


        public GameObject nose_01;
        public GameObject nose_02;
        public GameObject nose_03;
        public GameObject nose_04;
        public GameObject nose_05;

        public Material noseMat_Red;
        public Material noseMat_Yellow;
        public Material noseMat_Brown;
        public Material noseMat_Blue;

        public GameObject torch;
        public GameObject scythe;
        public GameObject trident;

        /// <summary>
        /// Outlined copy of the body material, made on the first ConvertThisMinionInHead after each
        /// ApplyCosmetic; null means no copy has been made yet.
        /// </summary>
        Material headBaseMaterial;
        /// <summary>
        /// The shared body material that ConvertThisMinionInNormal puts back.
        /// </summary>
        Material normalBaseMaterial;

        /// <summary>
        /// Outlined copy of the hat material, kept and reset under the same rules as
        /// headBaseMaterial.
        /// </summary>
        Material headHatMaterial;
        Material normalHatMaterial;
        /// <summary>
        /// Hat chosen by the last ApplyCosmetic, used by both Convert methods to find the hat
        /// object again.
        /// </summary>
        MinionCosmetic.HatMesh myHatMesh;


        private void Awake()
        {
            // The int overload of Random.Range excludes its maximum, so with 5 entries the index
            // is 0 to 4; with an empty list it returns 0 and the indexer throws. Running in Awake
            // dresses the minion before any Start runs.
            ApplyCosmetic(minionCosmetics[Random.Range(0, minionCosmetics.Count)]);
        }

        /// <summary>
        /// Runs after Control's Awake, which empties the list of torches it keeps pointing up.
        /// </summary>
        private void Start()
        {
            // The torch transform is added even when ApplyWeapon has hidden the torch.
            Reference.control.torchesPointUp.Add(torch.transform);
        }

        /// <summary>
        /// Can be called again on a live minion: every optional object is hidden before the chosen
        /// ones are shown, so nothing from the earlier look stays visible. Needs a Minion component
        /// on the same object, whose isMale the body switch sets.
        /// </summary>
        public void ApplyCosmetic (MinionCosmetic minionCosmetic)
        {
            //Character Texture
            Material baseMaterial = null;
            // Only minion_02 marks the minion as not male; the other four set isMale to true.
            switch (minionCosmetic.characterTexture)
            {
                case MinionCosmetic.CharacterTexture.minion_01:
                    baseMaterial = baseMat_01;
                    GetComponent<Minion>().isMale = true;
                    break;
                case MinionCosmetic.CharacterTexture.minion_02:
                    baseMaterial = baseMat_02;
                    GetComponent<Minion>().isMale = false;
                    break;
                case MinionCosmetic.CharacterTexture.minion_03:
                    baseMaterial = baseMat_03;
                    GetComponent<Minion>().isMale = true;
                    break;
                case MinionCosmetic.CharacterTexture.minion_04:
                    baseMaterial = baseMat_04;
                    GetComponent<Minion>().isMale = true;
                   
                    break;
                case MinionCosmetic.CharacterTexture.minion_05:
                    baseMaterial = baseMat_05;
                    GetComponent<Minion>().isMale = true;

                    break;
            }
            // sharedMaterial puts the asset itself on the renderer, so every minion with the same
            // texture uses one material; that is why the outline goes on a copy in
            // ConvertThisMinionInHead.
            minionBase.sharedMaterial = baseMaterial;

            //Hair Texture

            Material hairMat = null;
            // HairTexture has a single member, so hairMat is always hairMat_01.
            switch (minionCosmetic.hairTexture)
            {
                case MinionCosmetic.HairTexture.hair_01:
                    hairMat = hairMat_01;
                    break;
            }

            hair_01.SetActive(false);
            hair_02.SetActive(false);
            hair_03.SetActive(false);
            switch (minionCosmetic.hairMesh)
            {
                case MinionCosmetic.HairMesh.hair_01:
                    hair_01.SetActive(true);
                    hair_01.GetComponent<MeshRenderer>().sharedMaterial = hairMat;
                    break;
                case MinionCosmetic.HairMesh.hair_02:
                    hair_02.SetActive(true);
                    hair_02.GetComponent<MeshRenderer>().sharedMaterial = hairMat;
                    break;
                case MinionCosmetic.HairMesh.hair_03:
                    hair_03.SetActive(true);
                    hair_03.GetComponent<MeshRenderer>().sharedMaterial = hairMat;
                    break;
                // hair_04 has no object of its own and shows hair_01 and hair_03 together; hair_05
                // below does the same with hair_02 and hair_03.
                case MinionCosmetic.HairMesh.hair_04:
                    hair_01.SetActive(true);
                    hair_01.GetComponent<MeshRenderer>().sharedMaterial = hairMat;

                    hair_03.SetActive(true);
                    hair_03.GetComponent<MeshRenderer>().sharedMaterial = hairMat;

                    break;
                case MinionCosmetic.HairMesh.hair_05:
                    hair_02.SetActive(true);
                    hair_02.GetComponent<MeshRenderer>().sharedMaterial = hairMat;
                    hair_03.SetActive(true);
                    hair_03.GetComponent<MeshRenderer>().sharedMaterial = hairMat;
                    break;
            }



            //Hat Mesh & Materials
            hat.SetActive(false);
            beret.SetActive(false);
            hood.SetActive(false);
            hatRobin.SetActive(false);
            helmetRound.SetActive(false);
            hatCone.SetActive(false);
            helmetCool.SetActive(false);
            hatBard.SetActive(false);

            // Every hat was hidden just above. The hats from hat through hood take hatMat_01, and
            // those from hatRobin on take hatMat_02; none leaves all eight hidden.
            switch (minionCosmetic.hatMesh)
            {
                case MinionCosmetic.HatMesh.none:
                    break;
                case MinionCosmetic.HatMesh.hat:
                    hat.SetActive(true);
                    hat.GetComponent<MeshRenderer>().sharedMaterial = hatMat_01;
                    break;
                case MinionCosmetic.HatMesh.beret:
                    beret.SetActive(true);
                    beret.GetComponent<MeshRenderer>().sharedMaterial = hatMat_01;
                    break;
                case MinionCosmetic.HatMesh.hood:
                    hood.SetActive(true);
                    hood.GetComponent<MeshRenderer>().sharedMaterial = hatMat_01;
                    break;
                case MinionCosmetic.HatMesh.hatRobin:
                    hatRobin.SetActive(true);
                    hatRobin.GetComponent<MeshRenderer>().sharedMaterial = hatMat_02;
                    break;
                case MinionCosmetic.HatMesh.helmetRound:
                    helmetRound.SetActive(true);
                    helmetRound.GetComponent<MeshRenderer>().sharedMaterial = hatMat_02;
                    break;
                case MinionCosmetic.HatMesh.hatCone:
                    hatCone.SetActive(true);
                    hatCone.GetComponent<MeshRenderer>().sharedMaterial = hatMat_02;
                    break;
                case MinionCosmetic.HatMesh.helmetCool:
                    helmetCool.SetActive(true);
                    helmetCool.GetComponent<MeshRenderer>().sharedMaterial = hatMat_02;
                    break;
                case MinionCosmetic.HatMesh.hatBard:
                    hatBard.SetActive(true);
                    hatBard.GetComponent<MeshRenderer>().sharedMaterial = hatMat_02;
                    break;
            }
           

            //Nose Mat & Mesh
            Material noseMaterial = null;
            // The nose material is chosen first because the mesh switch below applies it to
            // whichever nose is shown.
            switch (minionCosmetic.noseTexture)
            {
                case MinionCosmetic.NoseTexture.red:
                    noseMaterial = noseMat_Red;
                    break;
                case MinionCosmetic.NoseTexture.yellow:
                    noseMaterial = noseMat_Yellow;
                    break;
                case MinionCosmetic.NoseTexture.brown:
                    noseMaterial = noseMat_Brown;
                    break;
                case MinionCosmetic.NoseTexture.blue:
                    noseMaterial = noseMat_Blue;
                    break;
            }

            nose_01.SetActive(false);
            nose_02.SetActive(false);
            nose_03.SetActive(false);
            nose_04.SetActive(false);
            nose_05.SetActive(false);
            switch (minionCosmetic.noseMesh)
            {
                case MinionCosmetic.NoseMesh.nose_01:
                    nose_01.SetActive(true);
                    nose_01.GetComponent<MeshRenderer>().sharedMaterial = noseMaterial;
                    break;
                case MinionCosmetic.NoseMesh.nose_02:
                    nose_02.SetActive(true);
                    nose_02.GetComponent<MeshRenderer>().sharedMaterial = noseMaterial;
                    break;
                case MinionCosmetic.NoseMesh.nose_03:
                    nose_03.SetActive(true);
                    nose_03.GetComponent<MeshRenderer>().sharedMaterial = noseMaterial;
                    break;
                case MinionCosmetic.NoseMesh.nose_04:
                    nose_04.SetActive(true);
                    nose_04.GetComponent<MeshRenderer>().sharedMaterial = noseMaterial;
                    break;
                case MinionCosmetic.NoseMesh.nose_05:
                    nose_05.SetActive(true);
                    nose_05.GetComponent<MeshRenderer>().sharedMaterial = noseMaterial;
                    break;
            }

            // Saved so the Convert methods can find the same hat object later without the entry.
            myHatMesh = minionCosmetic.hatMesh;

            // The outlined copies were made from the earlier look's materials.
            headBaseMaterial = null;
            headHatMaterial = null;
        }


        /// <summary>
        /// All three weapons are hidden and then the one named is shown; a value outside the enum
        /// leaves none shown.
        /// </summary>
        public void ApplyWeapon (MinionCosmetic.Weapon weapon)
        {
            scythe.SetActive(false);
            torch.SetActive(false);
            trident.SetActive(false);
            switch (weapon)
            {
                case MinionCosmetic.Weapon.scythe:
                    scythe.SetActive(true);

                    break;
                case MinionCosmetic.Weapon.torch:
                    torch.SetActive(true);
                    break;
                case MinionCosmetic.Weapon.trident:
                    trident.SetActive(true);
                    break;
            }
        } 
        
        /// <summary>
        /// Outlines the body and hat of the leader; RegisterPlayer and UnRegisterPlayer call it on
        /// promotion. Calls should alternate with ConvertThisMinionInNormal, because each call
        /// saves whatever material the renderer holds at that moment as the one to restore.
        /// </summary>
        public void ConvertThisMinionInHead()
        {
            // The copy is made only the first time after each look, so a minion that is made
            // leader again reuses it and the copies do not pile up.
            if (headBaseMaterial == null)
            {
                // Material.Instantiate makes a separate material, so the outline set below changes
                // only this minion and not the others that share the asset.
                headBaseMaterial = Material.Instantiate(minionBase.sharedMaterial);
            }

            // Saved before the swap so that ConvertThisMinionInNormal can put the shared material
            // back.
            normalBaseMaterial = minionBase.sharedMaterial;

            minionBase.material = headBaseMaterial;
            // _OutlineWidth and _OutlineColor are shader properties; the colour is red 1, green
            // 216/255 ≈ 0.85, blue 0 and full alpha.
            headBaseMaterial.SetFloat("_OutlineWidth", 0.05f);
            headBaseMaterial.SetColor("_OutlineColor", new Color(1, 216f / 255, 0, 1));

            // This hat lookup also appears in ConvertThisMinionInNormal; a new hat needs a case
            // there, here and in ApplyCosmetic.
            GameObject hatGO = null;
            switch (myHatMesh)
            {
                case MinionCosmetic.HatMesh.none:
                    break;
                case MinionCosmetic.HatMesh.hat:
                    hatGO = hat;
                    break;
                case MinionCosmetic.HatMesh.beret:
                    hatGO = beret;
                    break;
                case MinionCosmetic.HatMesh.hood:
                    hatGO = hood;
                    break;
                case MinionCosmetic.HatMesh.hatRobin:
                    hatGO = hatRobin;
                    break;
                case MinionCosmetic.HatMesh.helmetRound:
                    hatGO = helmetRound;
                    break;
                case MinionCosmetic.HatMesh.hatCone:
                    hatGO = hatCone;
                    break;
                case MinionCosmetic.HatMesh.helmetCool:
                    hatGO = helmetCool;
                    break;
                case MinionCosmetic.HatMesh.hatBard:
                    hatGO = hatBard;
                    break;
            }

            // With no hat only the body is outlined, and normalHatMaterial keeps its old value.
            if (hatGO != null)
            {
                if (headHatMaterial == null)
                {
                    headHatMaterial = Material.Instantiate(hatGO.GetComponent<MeshRenderer>().sharedMaterial);          
                }

                normalHatMaterial = hatGO.GetComponent<MeshRenderer>().sharedMaterial;

                hatGO.GetComponent<MeshRenderer>().material = headHatMaterial;
                headHatMaterial.SetFloat("_OutlineWidth", 0.05f);
                headHatMaterial.SetColor("_OutlineColor", new Color(1, 216f / 255, 0, 1));

            }

        }

        /// <summary>
        /// Puts back the shared materials saved by the last ConvertThisMinionInHead. The outlined
        /// copies stay in their fields for the next promotion until ApplyCosmetic clears them.
        /// </summary>
        public void ConvertThisMinionInNormal()
        {
            GameObject hatGO = null;
            switch (myHatMesh)
            {
                case MinionCosmetic.HatMesh.none:
                    break;
                case MinionCosmetic.HatMesh.hat:
                    hatGO = hat;
                    break;
                case MinionCosmetic.HatMesh.beret:
                    hatGO = beret;
                    break;
                case MinionCosmetic.HatMesh.hood:
                    hatGO = hood;
                    break;
                case MinionCosmetic.HatMesh.hatRobin:
                    hatGO = hatRobin;
                    break;
                case MinionCosmetic.HatMesh.helmetRound:
                    hatGO = helmetRound;
                    break;
                case MinionCosmetic.HatMesh.hatCone:
                    hatGO = hatCone;
                    break;
                case MinionCosmetic.HatMesh.helmetCool:
                    hatGO = helmetCool;
                    break;
                case MinionCosmetic.HatMesh.hatBard:
                    hatGO = hatBard;
                    break;
            }

            minionBase.sharedMaterial = normalBaseMaterial;

            if (hatGO != null)
            {
                hatGO.GetComponent<MeshRenderer>().sharedMaterial = normalHatMaterial;
            }
        }

    }
}
