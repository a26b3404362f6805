/*
 * Holds a fixed catalogue of avatar parts. Each part is a static AvatarFeature whose FeatureOption
 * entries are keyed by a long and carry an image name, position, image index out of numFrames,
 * identity and locked flag. Each feature constructor adds itself to allFeatures as the static
 * fields are initialised, so the catalogue fills on first use of the class. getRandomOptionIndex
 * draws one key by retrying uniform picks until one is unlocked, not Ignore and fits the requested
 * identity. getRandomOptionIndices draws up to two distinct keys for multi-pick features, and both
 * methods share the one static rand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AvatarFeature 
{
    /// <summary>
    /// Both constructors append to this list. It must stay declared above the feature fields,
    /// because static initialisers run in text order and a feature built before this list exists
    /// would call Add on null, making the type fail to initialise.
    /// </summary>
    public static List<AvatarFeature> allFeatures = new List<AvatarFeature>();
    /// <summary>
    /// Shared by getRandomOptionIndex and getRandomOptionIndices, so every pick draws from one
    /// sequence.
    /// </summary>
    public static System.Random rand = new System.Random();

    /// <summary>
    /// Image name given to the empty options of FACIAL_HAIR, HATS, GLASSES and HAIR, each of which
    /// also passes isEmpty true.
    /// </summary>
    public static string NONE = "avatars/none";

    /// <summary>
    /// Keys 0-5 use the male image and 16-21 the female one, each key mapping to an image index out
    /// of 6 in a shuffled order. The 0-5 entries are marked Both, so a random pick for a female
    /// avatar draws from all twelve, each with chance 1/12, while a male one gets each of keys 0-5
    /// with chance 1/6. The identity lists passed first are not read by that pick.
    /// </summary>
    public static AvatarFeature EYECOLOR = new AvatarFeature(
         /* male options */         new long[] {0, 1, 2, 3, 4, 5}
        ,/* female options */       new long[] {16, 17, 18, 19, 20, 21}
        ,/* index */                new FeatureOption(0, "avatars/eyecolor/male0", new Vector2(101,214), 2, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(1, "avatars/eyecolor/male0", new Vector2(101,214), 1, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(2, "avatars/eyecolor/male0", new Vector2(101,214), 0, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(3, "avatars/eyecolor/male0", new Vector2(101,214), 5, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(4, "avatars/eyecolor/male0", new Vector2(101,214), 4, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(5, "avatars/eyecolor/male0", new Vector2(101,214), 3, 6, RandomAvatarIdentity.Both)
        ,/* female options  index */new FeatureOption(16, "avatars/eyecolor/female0", new Vector2(101,214), 2, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(17, "avatars/eyecolor/female0", new Vector2(101,214), 1, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(18, "avatars/eyecolor/female0", new Vector2(101,214), 0, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(19, "avatars/eyecolor/female0", new Vector2(101,214), 5, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(20, "avatars/eyecolor/female0", new Vector2(101,214), 4, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(21, "avatars/eyecolor/female0", new Vector2(101,214), 3, 6, RandomAvatarIdentity.Female)
    );

    /// <summary>
    /// Option 2 is marked Ignore, so random picks skip it. Option 5 is male only, so a male avatar
    /// gets each of the other five with chance 1/5 and a female one each of four with chance 1/4.
    /// </summary>
    public static AvatarFeature EYEBROWS = new AvatarFeature(
         /* index */                new FeatureOption(0, "avatars/eyebrows/type0", new Vector2(102, 193), 0, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(1, "avatars/eyebrows/type0", new Vector2(102, 193), 1, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(2, "avatars/eyebrows/type0", new Vector2(102, 193), 2, 6, RandomAvatarIdentity.Ignore)
        ,/* index */                new FeatureOption(3, "avatars/eyebrows/type0", new Vector2(102, 193), 3, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(4, "avatars/eyebrows/type0", new Vector2(102, 193), 4, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(5, "avatars/eyebrows/type0", new Vector2(102, 193), 5, 6, RandomAvatarIdentity.Male)
    );

    /// <summary>
    /// Key 4 is Ignore, and female keys 16-21 have their own image and position. A random pick
    /// gives a male avatar each of keys 0, 1, 2, 3 and 5 with chance 1/5, and a female one each of
    /// those plus 16-21 with chance 1/11. Her list also names keys 0-5.
    /// </summary>
    public static AvatarFeature MOUTH = new AvatarFeature(
         /* male options */         new long[] {0, 1, 2, 3, 4, 5}
        ,/* female options */       new long[] {16, 17, 18, 19, 20, 21, 0, 1, 2, 3, 4, 5}
        ,/* index */                new FeatureOption(0, "avatars/mouth/male0", new Vector2(133, 284), 0, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(1, "avatars/mouth/male0", new Vector2(133, 284), 1, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(2, "avatars/mouth/male0", new Vector2(133, 284), 2, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(3, "avatars/mouth/male0", new Vector2(133, 284), 3, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(4, "avatars/mouth/male0", new Vector2(133, 284), 4, 6, RandomAvatarIdentity.Ignore)
        ,/* index */                new FeatureOption(5, "avatars/mouth/male0", new Vector2(133, 284), 5, 6, RandomAvatarIdentity.Both)
        ,/* female options  index */new FeatureOption(16, "avatars/mouth/female0", new Vector2(140, 293), 0, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(17, "avatars/mouth/female0", new Vector2(140, 293), 1, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(18, "avatars/mouth/female0", new Vector2(140, 293), 2, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(19, "avatars/mouth/female0", new Vector2(140, 293), 3, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(20, "avatars/mouth/female0", new Vector2(140, 293), 4, 6, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(21, "avatars/mouth/female0", new Vector2(140, 293), 5, 6, RandomAvatarIdentity.Female)
    );

    /// <summary>
    /// All six keys share one image and position, differing only in image index. Key 2 is Ignore,
    /// so a random pick gives either identity each of the other five with chance 1/5.
    /// </summary>
    public static AvatarFeature NOSE = new AvatarFeature(
         /* index */                new FeatureOption(0, "avatars/nose/0", new Vector2(147, 223), 0, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(1, "avatars/nose/0", new Vector2(147, 223), 1, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(2, "avatars/nose/0", new Vector2(147, 223), 2, 6, RandomAvatarIdentity.Ignore)
        ,/* index */                new FeatureOption(3, "avatars/nose/0", new Vector2(147, 223), 3, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(4, "avatars/nose/0", new Vector2(147, 223), 4, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(5, "avatars/nose/0", new Vector2(147, 223), 5, 6, RandomAvatarIdentity.Both)
    );

    /// <summary>
    /// Keys 0-2 take image indices 0-2 of the first image, and keys 3-5 take indices 0-2 of the
    /// second, with three per image. Every key is Both and unlocked, so each comes up with chance
    /// 1/6.
    /// </summary>
    public static AvatarFeature FACE_TYPE = new AvatarFeature(
         /* index */                new FeatureOption(0, "avatars/facetype/0", new Vector2(36, 128), 0, 3, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(1, "avatars/facetype/0", new Vector2(36, 128), 1, 3, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(2, "avatars/facetype/0", new Vector2(36, 128), 2, 3, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(3, "avatars/facetype/1", new Vector2(36, 128), 0, 3, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(4, "avatars/facetype/1", new Vector2(36, 128), 1, 3, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(5, "avatars/facetype/1", new Vector2(36, 128), 2, 3, RandomAvatarIdentity.Both)
    );

    /// <summary>
    /// Each option is its own single image at its own position. Keys 2, 3 and 5 are Ignore, so a
    /// single random pick returns 0, 1 or 4, each with chance 1/3, and getRandomOptionIndices skips
    /// them too.
    /// </summary>
    public static AvatarFeature SKIN_FEATURES = new AvatarFeature(
         /* index */                new FeatureOption(0, "avatars/skinfeatures/blush", new Vector2(93, 221), RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(1, "avatars/skinfeatures/freckles", new Vector2(99, 241), RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(2, "avatars/skinfeatures/tattoo0", new Vector2(177, 223), RandomAvatarIdentity.Ignore)
        ,/* index */                new FeatureOption(3, "avatars/skinfeatures/tattoo1", new Vector2(100, 223), RandomAvatarIdentity.Ignore)
        ,/* index */                new FeatureOption(4, "avatars/skinfeatures/birthmark", new Vector2(211, 276), RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(5, "avatars/skinfeatures/scar", new Vector2(134, 163), RandomAvatarIdentity.Ignore)
    );

    /// <summary>
    /// Key 0 is the empty option, and every key is Both. A random pick therefore gives either
    /// identity no facial hair with chance 1/6 and each of the five styles with chance 1/6.
    /// </summary>
    public static AvatarFeature FACIAL_HAIR = new AvatarFeature(
         /* index */                new FeatureOption(0, NONE, true, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(1, "avatars/facialhair/moustache0", new Vector2(121, 286), RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(2, "avatars/facialhair/moustache1", new Vector2(122, 285), RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(3, "avatars/facialhair/beard0", new Vector2(103, 276), RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(4, "avatars/facialhair/beard1", new Vector2(91, 242), RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(5, "avatars/facialhair/beard2", new Vector2(137, 289), RandomAvatarIdentity.Both)
    );

    /// <summary>
    /// Both lists hold all twelve keys, in different orders. Only keys 0, 2, 3 and 7 are unlocked,
    /// all Both, so a random pick yields no hat with chance 1/4 and each of three hats with chance
    /// 1/4 for either identity. getRandomOptionIndices checks Ignore but not locked, so apart from
    /// Ignore keys 10 and 11 it can still return locked keys.
    /// </summary>
    public static AvatarFeature HATS = new AvatarFeature(
         /* male options */         new long[] {0, 1, 2, 3, 4, 10, 11, 5, 6, 7, 8, 9}
        ,/* female options */       new long[] {0, 6, 7, 8, 9, 11, 10, 5, 1, 2, 3, 4}
        ,/* index */                new FeatureOption(0, NONE, true, RandomAvatarIdentity.Both)

        // both
        ,/* index */                new FeatureOption(2, "avatars/hats/hat0", new Vector2(70, 58), 4, 7, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(3, "avatars/hats/hat0", new Vector2(36, 20), 1, 7, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(7, "avatars/hats/hat0", new Vector2(83, 93), 6, 7, RandomAvatarIdentity.Both)

        // locked
        ,/* index */                new FeatureOption(1, "avatars/hats/hat0", new Vector2(70, 58), 0, 7, RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(4, "avatars/hats/hat0", new Vector2(26, 10), 3, 7, RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(5, "avatars/hats/hat0", new Vector2(100, 36), 2, 7, RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(6, "avatars/hats/hat0", new Vector2(83, 93), 5, 7, RandomAvatarIdentity.Both) { locked = true }

        // female
        ,/* index */                new FeatureOption(8, "avatars/hats/hat1", new Vector2(84, 68), 3, 4, RandomAvatarIdentity.Female) { locked = true }
        ,/* index */                new FeatureOption(9, "avatars/hats/hat1", new Vector2(84, 68), 0, 4, RandomAvatarIdentity.Female) { locked = true }
        ,/* index */                new FeatureOption(10, "avatars/hats/hat1", new Vector2(47, 53), 2, 4, RandomAvatarIdentity.Ignore) { locked = true }
        ,/* index */                new FeatureOption(11, "avatars/hats/hat1", new Vector2(100, 120), 1, 4, RandomAvatarIdentity.Ignore) { locked = true }
    );

    /// <summary>
    /// Keys 0-5 are male, 16-21 are female and 32-37 are shared. Only six of the eighteen options
    /// are unlocked, two per gender and two shared, so each of the four that fit the avatar comes
    /// up with chance 1/4 in a random pick.
    /// </summary>
    public static AvatarFeature CLOTHES = new AvatarFeature(
         /* male options */         new long[] {0, 1, 2, 3, 4, 5, 32, 33, 34, 35, 36, 37}
        ,/* female options */       new long[] {16, 17, 18, 19, 20, 21, 32, 33, 34, 35, 36, 37}

        // both
        ,/* index */                new FeatureOption(0, "avatars/clothes/male0", new Vector2(29, 349), 2, 3, RandomAvatarIdentity.Male)
        ,/* index */                new FeatureOption(3, "avatars/clothes/male1", new Vector2(24, 359), 2, 3, RandomAvatarIdentity.Male)
        ,/* index */                new FeatureOption(17, "avatars/clothes/female0", new Vector2(37, 404), 1, 3, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(20, "avatars/clothes/female1", new Vector2(82, 399), 2, 3, RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(33, "avatars/clothes/both0", new Vector2(25, 382), 1, 3, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(36, "avatars/clothes/both1", new Vector2(27, 359), 1, 3, RandomAvatarIdentity.Both)

        // locked
        ,/* index */                new FeatureOption(1, "avatars/clothes/male0", new Vector2(29, 349), 1, 3, RandomAvatarIdentity.Male) { locked = true }
        ,/* index */                new FeatureOption(2, "avatars/clothes/male0", new Vector2(29, 349), 0, 3, RandomAvatarIdentity.Male) { locked = true }

        ,/* index */                new FeatureOption(4, "avatars/clothes/male1", new Vector2(24, 359), 1, 3, RandomAvatarIdentity.Male) { locked = true }
        ,/* index */                new FeatureOption(5, "avatars/clothes/male1", new Vector2(24, 359), 0, 3, RandomAvatarIdentity.Male) { locked = true }
        ,/* index */                new FeatureOption(16, "avatars/clothes/female0", new Vector2(37, 404), 0, 3, RandomAvatarIdentity.Female) { locked = true }
        ,/* index */                new FeatureOption(18, "avatars/clothes/female0", new Vector2(37, 404), 2, 3, RandomAvatarIdentity.Female) { locked = true }
        ,/* index */                new FeatureOption(19, "avatars/clothes/female1", new Vector2(82, 399), 0, 3, RandomAvatarIdentity.Female) { locked = true }
        ,/* index */                new FeatureOption(21, "avatars/clothes/female1", new Vector2(82, 399), 1, 3, RandomAvatarIdentity.Female) { locked = true }
        ,/* index */                new FeatureOption(32, "avatars/clothes/both0", new Vector2(25, 382), 2, 3, RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(34, "avatars/clothes/both0", new Vector2(25, 382), 0, 3, RandomAvatarIdentity.Both) { locked = true }

        ,/* index */                new FeatureOption(35, "avatars/clothes/both1", new Vector2(27, 359), 0, 3, RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(37, "avatars/clothes/both1", new Vector2(27, 359), 2, 3, RandomAvatarIdentity.Both) { locked = true }

    );

    /// <summary>
    /// Every option except the empty key 0 is locked. getRandomOptionIndex therefore always returns
    /// 0 here, after six draws on average, since each draw succeeds with chance 1/6.
    /// </summary>
    public static AvatarFeature GLASSES = new AvatarFeature(
         /* index */                new FeatureOption(0, NONE, true, RandomAvatarIdentity.Both)
        // locked
        ,/* index */                new FeatureOption(1, "avatars/glasses/option0", new Vector2(97, 219), RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(2, "avatars/glasses/option1", new Vector2(97, 219), RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(3, "avatars/glasses/option2", new Vector2(107, 219), RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(4, "avatars/glasses/option3", new Vector2(93, 217), RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(5, "avatars/glasses/option4", new Vector2(87, 217), RandomAvatarIdentity.Both) { locked = true }
    );

    /// <summary>
    /// All six options are locked, so getRandomOptionIndex has no option it may return here.
    /// getRandomOptionIndices ignores the locked flag and can pick any key except the Ignore key 2.
    /// Its keys run 0-5, the layout that method depends on.
    /// </summary>
    public static AvatarFeature JEWELRY = new AvatarFeature(
         /* index */                new FeatureOption(0, "avatars/jewelry/pearl1", new Vector2(128, 380), RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(1, "avatars/jewelry/medal", new Vector2(104, 384), RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(2, "avatars/jewelry/spike", new Vector2(128, 357), RandomAvatarIdentity.Ignore) { locked = true }
        ,/* index */                new FeatureOption(3, "avatars/jewelry/necklace", new Vector2(132, 383), RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(4, "avatars/jewelry/pearl0", new Vector2(118, 393), RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(5, "avatars/jewelry/bowtie0", new Vector2(133, 408), RandomAvatarIdentity.Both) { locked = true }
    );

    /// <summary>
    /// Keys 8-11 all map to the empty option. A male avatar has nine eligible entries, so a random
    /// hair pick gives him no hair with chance 4/9.
    /// </summary>
    public static AvatarFeature HAIR = new AvatarFeature(
         /* male options */         new long[] {0, 1, 2, 6, 7, 8}
        ,/* female options */       new long[] {3, 4, 5, 6, 7, 8}
        ,/* index */                new FeatureOption(8, NONE, true, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(0, "avatars/hair/male0", new Vector2(81, 102), RandomAvatarIdentity.Male)
        ,/* index */                new FeatureOption(1, "avatars/hair/male1", new Vector2(94, 116), RandomAvatarIdentity.Male)
        ,/* index */                new FeatureOption(2, "avatars/hair/male2", new Vector2(93, 96), RandomAvatarIdentity.Male)
        ,/* index */                new FeatureOption(3, "avatars/hair/female0", new Vector2(66, 102), RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(4, "avatars/hair/female1", new Vector2(44, 114), RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(5, "avatars/hair/female2", new Vector2(50, 119), RandomAvatarIdentity.Female)
        ,/* index */                new FeatureOption(6, "avatars/hair/both0", new Vector2(81, 105), RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(7, "avatars/hair/both1", new Vector2(84, 112), RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(9, NONE, true, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(10, NONE, true, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(11, NONE, true, RandomAvatarIdentity.Both)
    );

    /// <summary>
    /// Colour options carry no position, so they use the constructor that leaves position at zero,
    /// and their names begin with a slash. getRandomOptionIndex special-cases this feature and
    /// returns only keys 0-3, each with chance 1/4, never the locked 4 and 5.
    /// </summary>
    public static AvatarFeature HAIR_COLOR = new AvatarFeature(
         /* index */                new FeatureOption(0, "/blonde", 1, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(1, "/brown", 3, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(2, "/black", 0, 6, RandomAvatarIdentity.Both)
        ,/* index */                new FeatureOption(3, "/red", 5, 6, RandomAvatarIdentity.Both)

        // locked
        ,/* index */                new FeatureOption(4, "/pink", 4, 6, RandomAvatarIdentity.Both) { locked = true }
        ,/* index */                new FeatureOption(5, "/blue", 2, 6, RandomAvatarIdentity.Both) { locked = true }
    );

    /// <summary>
    /// Maps each option's key to the option. Dictionary.Add throws on a repeated key, so a
    /// duplicate key in any feature above makes static initialisation, and with it the whole class,
    /// fail.
    /// </summary>
    public Dictionary<long, FeatureOption> Options;
    /// <summary>
    /// The random pick below does not read these lists; it filters by each option's identity
    /// instead. A key can therefore be drawn for an identity whose list lacks it, as EYECOLOR keys
    /// 0-5 are for a female avatar.
    /// </summary>
    public List<long> MaleOptionsList, FemaleOptionsList;

    /// <summary>
    /// Both lists receive every key, in the order the options are passed, so NOSE gets 0-5 in each.
    /// </summary>
    public AvatarFeature(params FeatureOption[] options)
    {
        this.Options = new Dictionary<long, FeatureOption>();
        this.MaleOptionsList = new List<long>();
        this.FemaleOptionsList = new List<long>();

        for (int i=0; i<options.Length; i++)
        {
            MaleOptionsList.Add(options[i].index);
            FemaleOptionsList.Add(options[i].index);

            this.Options.Add(options[i].index, options[i]);
        }

        // For the static fields this runs during type initialisation, so allFeatures ends up in
        // field order.
        allFeatures.Add(this);
        
    }

    /// <summary>
    /// The lists are taken as given, without checking that each key exists in Options or that every
    /// option is listed; MOUTH's female list, for example, names twelve of its twelve keys in a
    /// different grouping than the options.
    /// </summary>
    public AvatarFeature(long[] maleOptionsList, long[] femaleOptionsList, params FeatureOption[] options)
    {
        this.Options = new Dictionary<long, FeatureOption>();
        // List copies the array, so later changes to the passed array do not reach the feature.
        this.MaleOptionsList = new List<long>(maleOptionsList);
        this.FemaleOptionsList = new List<long>(femaleOptionsList);

        for (int i = 0; i < options.Length; i++)
        {
            this.Options.Add(options[i].index, options[i]);
        }

        allFeatures.Add(this);

    }

    /// <summary>
    /// Returns an option key, not a position. HAIR_COLOR is special-cased, and every other feature
    /// retries until it draws an unlocked option that is not Ignore and fits the identity.
    /// </summary>
    public long getRandomOptionIndex(RandomAvatarIdentity identityToSearch)
    {
        // hair color
        if (this == HAIR_COLOR)
        {
            // Four equal bands of a draw in [0, 1): a draw of 0.6 is not below 0.50 but is below
            // 0.75, so it returns key 2. This gives the same 1/4 spread the retry loop would, with
            // a single draw.
            var prob = rand.NextDouble();
            if (prob < .25) return 0;
            else if (prob < .50) return 1;
            else if (prob < .75) return 2;
            else return 3;
        }

        int index = 0;
        bool done = false;

        // The loop ends only once it draws an option that is neither Ignore nor locked and fits the
        // identity. A feature needs at least one such option, or this never returns.
        do
        {
            // A position in enumeration order, not a key. ElementAt walks the dictionary from the
            // start on each call, so each retry costs time in proportion to the number of options.
            index = rand.Next(Options.Count);

            // if identity is ignore, option is locked or it is the other gender's (Neither forces
            // no gender), repeat
            if (Options.ElementAt(index).Value.identity == RandomAvatarIdentity.Ignore || Options.ElementAt(index).Value.locked
                || (identityToSearch != RandomAvatarIdentity.Neither && Options.ElementAt(index).Value.identity != RandomAvatarIdentity.Both && Options.ElementAt(index).Value.identity != identityToSearch))
                done = false;
            else done = true;

        } while (!done);

        // Turns the accepted position back into its key; for HAIR, whose first entry is key 8,
        // position 0 returns 8.
        return Options.ElementAt(index).Key;
    }

    // Used for multiple choice features such as jewelry
    public List<int> getRandomOptionIndices(float prob = 0)
    {
        // prob is the chance of returning no picks at all. The default 0 never skips, since
        // NextDouble is never below zero.
        if(rand.NextDouble() < prob) return new List<int>();

        // 0, 1 or 2 picks, each count with chance 1/3. With prob 0.5 the result is empty half the
        // time plus a third of the rest, 2/3 overall.
        int num = rand.Next(3);

        List<int> indices = new List<int>();

        // The loop runs until it has num distinct keys. A draw of two therefore needs at least two
        // keys in 0..Count-1 that are not Ignore, or it never ends.
        while (indices.Count < num)
        {
            // The drawn position is used directly as a key in Options[index], with int widening to
            // long. This relies on keys running 0..Count-1, as in JEWELRY; a missing key throws
            // KeyNotFoundException. Locked keys are not filtered here.
            int index = rand.Next(Options.Keys.Count);

            // discard duplicates and ignores
            if (!indices.Contains(index) && Options[index].identity != RandomAvatarIdentity.Ignore)
                indices.Add(index);
        }

        // Keys come back in the order drawn, not sorted.
        return indices;
    }
}

/// <summary>
/// Every constructor sets all fields except locked, which the tables above set through an object
/// initializer after construction, so it defaults to false.
/// </summary>
public class FeatureOption
{
    /// <summary>
    /// The key this option is stored under in AvatarFeature.Options and the value the random
    /// pickers return. It need not match the option's position in its table, as HAIR's first entry,
    /// key 8, shows.
    /// </summary>
    public long index;
    public string imageStr;
    public Vector2 position;
    public RandomAvatarIdentity identity;
    /// <summary>
    /// True only when passed to the first constructor, where the tables pair it with NONE.
    /// </summary>
    public bool isEmpty;

    /// <summary>
    /// imageIndex picks one of numFrames variants of imageStr. Options given no index get 0 of 1,
    /// and EYECOLOR key 16 gets 2 of 6.
    /// </summary>
    public int imageIndex, numFrames;

    /// <summary>
    /// Locked options are never returned by getRandomOptionIndex but can be by
    /// getRandomOptionIndices.
    /// </summary>
    public bool locked;

    // empty feature option
    public FeatureOption(long index, string imageStr, bool isEmpty = false, RandomAvatarIdentity identity = RandomAvatarIdentity.Both)
    {
        // Used for the NONE entries: position is zero, and imageIndex is 0 of numFrames 1.
        this.index = index;
        this.imageStr = imageStr;
        this.position = Vector2.zero;
        this.isEmpty = isEmpty;
        imageIndex = 0;
        numFrames = 1;

        this.identity = identity;
    }

    /// <summary>
    /// Takes an image index but no position, as HAIR_COLOR does, so position stays zero.
    /// </summary>
    public FeatureOption(long index, string imageStr, int imageIndex, int numFrames, RandomAvatarIdentity identity = RandomAvatarIdentity.Both)
    {
        this.index = index;
        this.imageStr = imageStr;
        this.position = Vector2.zero;
        this.isEmpty = false;


        this.imageIndex = imageIndex;
        this.numFrames = numFrames;

        this.identity = identity;
    }

    /// <summary>
    /// Single-image options with a placement, such as SKIN_FEATURES, get imageIndex 0 of numFrames
    /// 1.
    /// </summary>
    public FeatureOption(long index, string imageStr, Vector2 position, RandomAvatarIdentity identity = RandomAvatarIdentity.Both)
    {
        this.index = index;
        this.imageStr = imageStr;
        this.position = position;
        isEmpty = false;

        imageIndex = 0;
        numFrames = 1;

        this.identity = identity;
    }

    /// <summary>
    /// Used where one image name holds several variants told apart by imageIndex, as in EYECOLOR.
    /// </summary>
    public FeatureOption(long index, string imageStr, Vector2 position, int imageIndex, int numFrames, RandomAvatarIdentity identity = RandomAvatarIdentity.Both)
    {
        this.index = index;
        this.imageStr = imageStr;
        this.position = position;
        this.isEmpty = false;

        this.imageIndex = imageIndex;
        this.numFrames = numFrames;

        this.identity = identity;
    }
}
