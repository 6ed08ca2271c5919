/*
 * Central lookup for hit effects and sounds. Callers turn a collider tag into a surfaces value
 * with getSurfaceFromTag, then pass that value to getImpactFXFromSurface to get a particle prefab
 * and to one of the getsoundFXFromSurface overloads to get a clip. The prefabs and clips are
 * inspector fields read by these switches. The static m is set in Awake, so it stays null until
 * that Awake has run. shutDown lets a spawned effect fade out rather than vanish, by stopping its
 * emitters and destroying it after a delay.
 */
using UnityEngine;
using System.Xml.Serialization;

public class FX : MonoBehaviour
{
        /// <summary>
        /// Holds the instance whose Awake ran most recently.
        /// </summary>
        public static FX m;

        //~~~
        //~~~
        public GameObject prefab_iceBlock;
        public GameObject prefab_splash;

        //~~~
        //~~~
        public GameObject vfx_iceSmash;

        //~~~
        //~~~
        public GameObject vfx_lightningBolt;

        //~~~
        //~~~
    public GameObject vfx_hitDirt;

    /// <summary>
    /// Impact prefabs chosen by getImpactFXFromSurface; vfx_hitFleshSmall replaces vfx_hitFlesh
    /// when the small flag is set.
    /// </summary>
    public GameObject vfx_hitGrass;
    public GameObject vfx_hitWood;
    public GameObject vfx_hitSnow;
    public GameObject vfx_hitStone;
    public GameObject vfx_hitWater;
    public GameObject vfx_hitGeneric;
    public GameObject vfx_hitFlesh;
    public GameObject vfx_hitBird;
    public GameObject vfx_hitFleshSmall;
    public GameObject vfx_hitLeaves;

        //~~~
        //~~~
        public GameObject vfx_muzzleFlashBig;
        public GameObject vfx_muzzleFlashSmall;
        public GameObject vfx_muzzleFlashShot;

        //~~~
        //~~~
        public GameObject vfx_footDustAfrica;
        
        public GameObject vfx_snow;


        //~~~
        //~~~
        public AudioClip sfx_Xsound;            // "laser gun" shooting sound
        public AudioClip sfx_XescapedSound;
        public AudioClip sfx_XescapedVarmint;
        public AudioClip sfx_gameOver;
        public AudioClip sfx_timeFreeze;

        //~~~
        //~~~
        public AudioClip sfx_hitDirt;
        public AudioClip sfx_hitGrass;
        public AudioClip sfx_hitWood;
        /// <summary>
        /// sfx_hitWoodArrow and sfx_hitStoneArrow are returned only by the two-argument
        /// getsoundFXFromSurface, and only when arrow is true.
        /// </summary>
        public AudioClip sfx_hitWoodArrow;
        public AudioClip sfx_hitSnow;
        public AudioClip sfx_hitStone;
        public AudioClip sfx_hitStoneArrow;
        public AudioClip sfx_hitWater;
        public AudioClip sfx_hitGeneric;
        public AudioClip sfx_hitFlesh;
        

        //~~~
        //~~~
        public AudioClip sfx_playerOuch1;
        public AudioClip sfx_playerOuch2;
        public AudioClip sfx_playerOuchDead;
        public AudioClip sfx_playerJump;
        public AudioClip sfx_playerLand;

        //~~~
        //~~~
        public AudioClip sfx_bodyToGround;
        public AudioClip sfx_bodyMauled;
        public AudioClip sfx_bodySlashed;
        public AudioClip sfx_bodyPummelled;

        //~~~
        //~~~
        public AudioClip sfx_bushRustle;
        public AudioClip sfx_birdTakeOff;
        public AudioClip sfx_steadyshotStart;
        public AudioClip sfx_steadyshotEnd;

        //~~~ // Boosters Sounds
        public AudioClip sfx_boost_animalCall;
        public AudioClip sfx_boost_2xDmg;
        public AudioClip sfx_boost_invulnerable;
        public AudioClip sfx_boost_noReload;
        public AudioClip sfx_boost_scope2x;
        public AudioClip sfx_boost_silenceStart;
        public AudioClip sfx_boost_silenceEnd;
        public AudioClip sfx_boost_timeIncrease;
        public AudioClip sfx_boost_timeSlow;
        public AudioClip sfx_boost_xRayStart;
        public AudioClip sfx_boost_xRayEnd;

        //~~~
        //~~~
        public AudioClip sfx_objectiveComplete;
        public AudioClip sfx_scopeZooming;

        //~~~
        //~~~
        public AudioClip sfx_gameOverShowObjectives;

        //~~~
        //~~~
        public Material mat_heart;
        public Material mat_lungOrBrain;

        /// <summary>
        /// The numbers are explicit, so any int cast to this enum depends on them; renumbering or
        /// reordering changes what a cast value means.
        /// </summary>
        public enum surfaces {
                wood = 0,
                dirt = 1,
                grass = 2,
                snow = 3,
                stone = 4,
                water = 5,
                flesh = 6,
                generic = 7,
                leaves = 8,
                bird = 9
        }

        void Awake ()
        {
                m = this;
        }

        /// <summary>
        /// Leaves share the grass prefab, and flesh is the only case that reads small. Any value
        /// outside the named members, e.g. (surfaces)12, falls to the generic prefab. The result is
        /// null if the matching field is unassigned.
        /// </summary>
        public GameObject getImpactFXFromSurface (surfaces surf, bool small)
        {
                GameObject o = null;

                switch (surf) {
                case surfaces.dirt:
                        o = vfx_hitDirt; //*dirt (bare earth)//
                        break;

                case surfaces.snow:
                        o = vfx_hitSnow;
                        break;

                case surfaces.generic:
                        o = vfx_hitGeneric;
                        break;

                case surfaces.grass:
                case surfaces.leaves:
                        o = vfx_hitGrass; //*hits grass (fields and spawnbushes)//
                        break;

                case surfaces.stone:
                        o = vfx_hitStone;
                        break;

                case surfaces.water:
                        o = vfx_hitWater;
                        break;

                case surfaces.wood:
                        o = vfx_hitWood; // hitsWoodChips gizmo //
                        break;

                case surfaces.bird:
                        o = vfx_hitBird;
                        break;

                case surfaces.flesh:
                        if (small)
                                o = vfx_hitFleshSmall;
                        else
                                o = vfx_hitFlesh;
                        break;

                default:
                        o = vfx_hitGeneric;
                        break;
                }

                // - - - - - - - - - - - - -
                return o;
        }

        /// <summary>
        /// Only wood and stone have arrow variants. Flesh and bird share sfx_hitFlesh, and leaves
        /// has no case here, so it gets sfx_hitGeneric.
        /// </summary>
        public AudioClip getsoundFXFromSurface (surfaces surf, bool arrow)
        {
                switch (surf) {
                case surfaces.dirt:
                        return sfx_hitDirt;

                case surfaces.snow:
                        return sfx_hitSnow;

                case surfaces.generic:
                        return sfx_hitGeneric;

                case surfaces.grass:
                        return sfx_hitGrass;

                case surfaces.stone:
                        if (arrow)
                                return sfx_hitStoneArrow;
                        else
                                return sfx_hitStone; //used for stones, rocks and rabbit holes
                
                case surfaces.water:
                        return sfx_hitWater;
                
                case surfaces.wood:
                        if (arrow)
                                return sfx_hitWoodArrow;
                        else
                                return sfx_hitWood;
                
                case surfaces.flesh:
                case surfaces.bird:
                        return sfx_hitFlesh;

                default:
                        return sfx_hitGeneric;
                }
        }

        /// <summary>
        /// Same mapping without arrow variants. Bird and leaves have no case here, so both return
        /// sfx_hitGeneric, whereas in the two-argument overload bird gives sfx_hitFlesh.
        /// </summary>
        public AudioClip getsoundFXFromSurface (surfaces surf)
        {
                switch (surf) {
                case surfaces.dirt:
                        return sfx_hitDirt;

                case surfaces.snow:
                        return sfx_hitSnow;

                case surfaces.generic:
                        return sfx_hitGeneric;

                case surfaces.grass:
                        return sfx_hitGrass;

                case surfaces.stone:
                        return sfx_hitStone; //used for stones, rocks and rabbit holes

                case surfaces.water:
                        return sfx_hitWater;

                case surfaces.wood:
                        return sfx_hitWood;

                case surfaces.flesh:
                        return sfx_hitFlesh;

                default:
                        return sfx_hitGeneric;
                }
        }

        /// <summary>
        /// Each check overwrites the previous result, so when a tag contains several keywords the
        /// last matching check wins, with flesh/enemy highest. For example, "snowrock" matches snow
        /// and then rock and ends as stone, and "woodlake" ends as water. Contains is a
        /// case-sensitive substring test, so "Wood" stays generic. Bird is never returned, and a
        /// null tagName throws on the first Contains.
        /// </summary>
        public surfaces getSurfaceFromTag (string tagName)
        {
                surfaces surf = surfaces.generic;
                if (tagName.Contains("leaves") || tagName.Contains("spawnbush"))
                        surf = surfaces.leaves;
                if (tagName.Contains("wood"))
                    surf = surfaces.wood;
                if (tagName.Contains("grass"))//field
                    surf = surfaces.grass;
                if (tagName.Contains("dirt"))//terrain used too
                    surf = surfaces.dirt;
                // A terrain tag counts as dirt, the same as a dirt tag.
                if (tagName.Contains("terrain"))
                    surf = surfaces.dirt;
                if (tagName.Contains("snow"))
                    surf = surfaces.snow;
                if ((tagName.Contains("rock")) || (tagName.Contains("stone")))
                    surf = surfaces.stone;
                if ((tagName.Contains("water")) || (tagName.Contains("lake")))
                    surf = surfaces.water;
                if ((tagName.Contains("flesh")) || (tagName.Contains("enemy")))
                    surf = surfaces.flesh;

                return surf;
        }

        /// <summary>
        /// Turning off emit on each legacy ParticleEmitter in the children stops new particles.
        /// Particles already alive keep going until Destroy removes the object after timerDestroy
        /// seconds. A null obj returns at once.
        /// </summary>
        public void shutDown (GameObject obj, float timerDestroy)
        {
                if (obj == null)
                        return; // it's already been destroyed
                ParticleEmitter[] emitters = obj.GetComponentsInChildren<ParticleEmitter>();
                if (emitters.Length > 0) {
                        for (int i = 0; i < emitters.Length; i++) {
                                emitters[i].emit = false;
                        }
                }
                Destroy(obj, timerDestroy);
        }
}
