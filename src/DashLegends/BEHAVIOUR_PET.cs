/*
 * Mounts the caster on a pet. A pooled pet animation object is loaded with the Type's inventory
 * and sounds, parented to the character, and the character's view is moved onto the pet's mount
 * point. While mounted, the character's CurrentPetBehaviour points at this behaviour, and the
 * mounted modifier marks the state that the pet-steal and unmount behaviours check. OnDeactivate
 * reverses this, emits ON_PET_DEACTIVATE and returns the pet object to the pool.
 */
using MoonSharp.Interpreter;
using EltaDex;
using EltaDex.Pool;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_PET : SkillBehaviour, IGameEvent {

        public string Type;
        public Animator Animator;

        /// <summary>
        /// The pooled instance, kept so that OnDeactivate can recycle it.
        /// </summary>
        private GameObject spawnedPet;
        private Transform petMountTransform;
        private SoundSet soundSet;

        public override void OnInit(DynValue data) {
            Type = data.Table.Get("Type").CastToString();
        }

        public override void OnCast() {
            
            Character characterController = RaceWorld.GetCharacterByGO(caster);

            if (characterController == null) {
                return;
            }

            characterController.CurrentPetBehaviour = this;

            spawnedPet = AssetPool.Get("PetAnimation");
            spawnedPet.transform.position = characterController.transform.position;
            spawnedPet.transform.rotation = Quaternion.identity;

            // The pet object must hold at least one Inventory, SoundSet and Animator among its
            // children, inactive ones included, plus a MountPosition child. The first match of
            // each is used.
            Inventory[] inventories = spawnedPet.GetComponentsInChildren<Inventory>(true);
            inventories[0].Load(Type);
            inventories[0].DisableBoneMeshRenderers();

            soundSet = spawnedPet.GetComponentsInChildren<SoundSet>(true)[0];
            soundSet.Load(Type, false);

            Animator = spawnedPet.GetComponentsInChildren<Animator>(true)[0];
            AnimationActionEvent.Emit("MOUNT_PET", Animator, true);

            // Assigning the parent keeps the world scale, so the local scale is reset to 1 to take
            // on the character's scale.
            spawnedPet.transform.parent = characterController.transform;
            spawnedPet.transform.localScale = new Vector3(1, 1, 1);
            spawnedPet.UpdateSpriteSortOrder(characterController.VirtualDepth);
            spawnedPet.SetActive(true);

            petMountTransform = spawnedPet.transform.FindChild("MountPosition");
            // Moves the view in world space onto the mount point. OnDeactivate puts it back by
            // zeroing the view's local position.
            characterController.CharacterView.transform.position = petMountTransform.position;

            SkillSystem.AddModifier(caster, SkillConstants.MODIFIER_MOUNTED);

            SkillEvent.Emit(SkillEvent.ON_PET_CAST, this, caster, null, characterController, petMountTransform, target: caster);
        }

        public override void OnDeactivate() {

            Character characterController = RaceWorld.GetCharacterByGO(caster);
            
            if(characterController == null || characterController.CharacterView == null) {
                return;
            }

            if(characterController.CharacterView != null) {
                characterController.CharacterView.transform.localPosition = Vector3.zero;
            }

            SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_MOUNTED);

            // Emitted before the pet is recycled and the fields are cleared, so listeners still
            // receive the live mount transform.
            SkillEvent.Emit(SkillEvent.ON_PET_DEACTIVATE, this, caster, null, characterController, petMountTransform);

            AssetPool.Recycle(spawnedPet);

            soundSet = null;
            petMountTransform = null;
            Animator = null;
            characterController.CurrentPetBehaviour = null;
            
        }

    }

}
