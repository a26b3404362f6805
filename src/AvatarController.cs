using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LORVIVIO.UI;

public class AvatarController : MonoBehaviour
{
	public const int FIELD_WIDTH = 350;
	public const int FIELD_HEIGHT = 476;

	//ID to order in which features are drawn.
	public static AvatarFeature[] DRAW_ORDER = new AvatarFeature[]{
		AvatarFeature.FACE_TYPE,
		AvatarFeature.EYECOLOR,
		AvatarFeature.EYEBROWS,
		AvatarFeature.NOSE,
		AvatarFeature.MOUTH,
		AvatarFeature.SKIN_FEATURES,
		AvatarFeature.FACIAL_HAIR,
		AvatarFeature.GLASSES,
		AvatarFeature.HAIR,
		AvatarFeature.HATS,
		AvatarFeature.CLOTHES,
		AvatarFeature.JEWELRY
	};

	//Maps each feature to the number of bits required to represent each of its options.
	public static Dictionary<AvatarFeature,int> featureMapToBits = new Dictionary<AvatarFeature,int>{
		{AvatarFeature.CLOTHES, 6},
		{AvatarFeature.EYEBROWS, 4},
		{AvatarFeature.EYECOLOR, 5},
		{AvatarFeature.FACE_TYPE, 4},
		{AvatarFeature.FACIAL_HAIR, 4},
		{AvatarFeature.GLASSES, 3},
		{AvatarFeature.HAIR_COLOR, 3},
		{AvatarFeature.HAIR, 5},
		{AvatarFeature.HATS, 6},
		{AvatarFeature.JEWELRY, 6},
		{AvatarFeature.MOUTH, 5},
		{AvatarFeature.NOSE, 4},
		{AvatarFeature.SKIN_FEATURES, 6}
	};

	public int HairColorIndex { get { return (int)GetFeatureValue(AvatarFeature.HAIR_COLOR); } }

	//Calculate the gender mask to use to mask IsMale and IsRobot.
	private long GENDER_MASK
	{
		get
		{
			int sum = 0;
			foreach (AvatarFeature feature in AvatarFeature.allFeatures)
				sum += featureMapToBits[feature];
			return (1L << sum);
		}
	}
	private long ROBOT_MASK
	{
		get
		{
			int sum = 1;
			foreach (AvatarFeature feature in AvatarFeature.allFeatures)
				sum += featureMapToBits[feature];
			return (1L << sum);
		}
	}	

	public static System.Random rand = new System.Random();

	private Dictionary<AvatarFeature, long> _featureValues;
	private bool _isMale;
	private bool _isRobot;

	public AvatarController ()
	{
		_featureValues = new Dictionary<AvatarFeature, long>();
		foreach (AvatarFeature feature in AvatarFeature.allFeatures)
			_featureValues.Add(feature, 0);
		_isMale = false;
		_isRobot = false;
	}

	public long AvatarCode
	{
		get{ return TranslateToNumber(); }
		set{ SetCode(value); }
	}

	public bool IsMale
	{
		get{ return _isMale; }
		set{ _isMale = value; }
	}

	/// <summary>
	/// Destroy takes effect only at the end of the frame, so the old layers still exist while the
	/// new ones are added; anything counting children this frame sees both.
	/// </summary>
	public void DrawAvatar(bool drawShadow = false, int robotIndex = 0)
	{
		//Destroy child gameobject generated earlier.
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}

		// A robot replaces the whole portrait, so no shadow or features are drawn and the stored
		// feature values are ignored.
		if (_isRobot)
		{
			DrawSprite("robot" + robotIndex, Vector2.zero);
			return;
		}

		if (drawShadow)
		{
			Vector2 shadowPosition = new Vector2(10, 0);
			// At half scale or smaller the shadow offset is halved to 5.
			if (transform.lossyScale.x <= 0.5f)
			{
				shadowPosition = new Vector2(5, 0);
			}

			DrawSprite("shadow", shadowPosition);
		}

		for (int i = 0; i < DRAW_ORDER.Length; i++)
		{
			AvatarFeature feature = DRAW_ORDER[i];
			DrawFeature(feature);
		}
	}

	public void DrawAvatar(List<AvatarFeature> featuresToInclude, bool drawShadow = false, int robotIndex = 0)
	{
		//Destroy child gameobject generated earlier.
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
		
		if (_isRobot)
		{
			DrawSprite("robot" + robotIndex, Vector2.zero);
			return;
		}

		if (drawShadow)
		{
			Vector2 shadowPosition = new Vector2(10, 0);
			if (transform.lossyScale.x <= 0.5f)
			{
				shadowPosition = new Vector2(5, 0);
			}
			
			DrawSprite("shadow", shadowPosition);
		}
		
		for (int i = 0; i < DRAW_ORDER.Length; i++)
		{
			AvatarFeature feature = DRAW_ORDER[i];

			// Features in featuresToInclude that are not in DRAW_ORDER are never drawn; the layer
			// order always comes from DRAW_ORDER.
			bool found = false;
			for (int j = 0; j < featuresToInclude.Count; j++)
			{
				if (feature.Equals(featuresToInclude[j]))
				{
					found = true;
					break;
				}
			}

			if (!found)
				continue;

			DrawFeature(feature);
		}
	}

	/// <summary>
	/// Randomly generate a paper doll. Each feature is weighted
	/// differently depending on what feature it is.
	/// Some connections between the feature choices should be
	/// forced, as some combinations just don't look good.
	/// </summary>
	public void Randomize(bool forceGender = true)
	{
		// Drawn once so the hat/glasses branches are exclusive: below 0.25 hats only (25%), 0.25
		// to 0.4 glasses only (15%), 0.4 to 0.5 both (10%), otherwise neither (50%).
		double rand1 = rand.NextDouble();

		//Features that will not be forced to zero.
		List<AvatarFeature> exceptions = new List<AvatarFeature>();

		//Always display these features.
		exceptions.Add(AvatarFeature.FACE_TYPE);
		exceptions.Add(AvatarFeature.CLOTHES);
		exceptions.Add(AvatarFeature.EYEBROWS);
		exceptions.Add(AvatarFeature.EYECOLOR);
		exceptions.Add(AvatarFeature.HAIR);
		exceptions.Add(AvatarFeature.HAIR_COLOR);
		exceptions.Add(AvatarFeature.MOUTH);
		exceptions.Add(AvatarFeature.NOSE);

		if (forceGender && rand.NextDouble() < 0.5)
		{
			if (_isMale)
				exceptions.Add(AvatarFeature.FACIAL_HAIR);
			else
				exceptions.Add(AvatarFeature.JEWELRY);
		}

		//Sometimes include hats, glasses or both.
		if (rand1 < 0.25)
		{
			exceptions.Add(AvatarFeature.HATS);
		}
		else if (rand1 < 0.4f)
		{
			exceptions.Add(AvatarFeature.GLASSES);
		}
		else if (rand1 < 0.5)
		{
			exceptions.Add(AvatarFeature.HATS);
			exceptions.Add(AvatarFeature.GLASSES);
		}

		//Set all irregular features to their defaults (0) or to legible values.
		for (int i = 0; i < AvatarFeature.allFeatures.Count; i++)
		{			
			//Set all unspecified features to zero.
			AvatarFeature feature = AvatarFeature.allFeatures[i];
			// Zero means the first option for single features and no options at all for additive
			// bitmask features.
			if (!exceptions.Contains(feature))
				UpdateValues(feature, 0);
			else if (feature == AvatarFeature.HAIR)
			{
				// For a female avatar the hair is redrawn until an option that is not empty comes
				// up, so she is never left without hair.
				do
				{
					UpdateValues(feature, feature.getRandomOptionIndex((forceGender ? (_isMale ? RandomAvatarIdentity.Male : RandomAvatarIdentity.Female) : RandomAvatarIdentity.Neither)));
				}
				while(!_isMale && AvatarFeature.HAIR.Options[GetFeatureValue(AvatarFeature.HAIR)].isEmpty);
			}
			else if (feature == AvatarFeature.FACIAL_HAIR)
			{
				if (_isMale && forceGender)
					UpdateValues(feature, feature.getRandomOptionIndex(RandomAvatarIdentity.Male));
				else
					UpdateValues(feature, 0);
			}
			else if (feature == AvatarFeature.JEWELRY)
			{
				//No additional jewelry.
				continue;
			}
			else
			{
				UpdateValues(feature, feature.getRandomOptionIndex(forceGender ? (_isMale ? RandomAvatarIdentity.Male : RandomAvatarIdentity.Female) : RandomAvatarIdentity.Neither));
			}
		}
	}

	public long GetFeatureValue(AvatarFeature feature)
	{
		// Additive features always read as 0 here because their value is a bitmask; use
		// GetAdditiveFeatureValue for them.
		if (feature == null || IsAdditiveFeature(feature) || !AvatarFeature.allFeatures.Contains(feature) || !_featureValues.ContainsKey(feature))
			return 0;

		// Return the value.
		return _featureValues[feature];
	}

	public bool IsAdditiveFeature(AvatarFeature feature)
	{
		if (feature == null || !AvatarFeature.allFeatures.Contains(feature) || !_featureValues.ContainsKey(feature))
			return false;

		return feature == AvatarFeature.SKIN_FEATURES || feature == AvatarFeature.JEWELRY;
	}

	public List<int> GetAdditiveFeatureValue(AvatarFeature feature)
	{
		if (feature == null || !IsAdditiveFeature(feature) || !AvatarFeature.allFeatures.Contains(feature) || !_featureValues.ContainsKey(feature))
			return new List<int>();

		List<int> indexes = new List<int>();
		long val = _featureValues[feature];
		//Check each of the lowest 6 bits.
		for (int i = 0; i < 6; i ++)
		{
			// Bit i set means option i is worn, e.g. a value of 0b100101 yields [0, 2, 5].
			if (((val & (1L << i)) >> i) == 1)
				indexes.Add(i);
		}
		return indexes;
	}

	/// <summary>
	/// Assign the value to an individual feature. If the value is too large
	/// to be assigned to the number of bits the feature takes, nothing is done.
	/// </summary>
	/// <param name="feature">Feature.</param>
	/// <param name="val">Value.</param>
	public void UpdateValues(AvatarFeature feature, long val)
	{
		// The upper bound is exclusive: a 5-bit feature accepts 0 to 31.
		if (feature == null || !AvatarFeature.allFeatures.Contains(feature) || !_featureValues.ContainsKey(feature) || val < 0 || val >= GetTheoreticalMaxValue(feature))
			return;

		_featureValues[feature] = val;
	}

	public long GetValue(AvatarFeature feature)
	{
		return _featureValues[feature];
	}

	/// <summary>
	/// Assign the value to an individual feature. If the value is too large
	/// to be assigned to the final index of the Options array, then nothing is done.
	/// </summary>
	/// <param name="feature">Feature.</param>
	/// <param name="valList">Value list.</param>
	public void UpdateValues(AvatarFeature feature, List<int> valList)
	{
		// The count check limits how many entries the list has, not the indexes in it; repeated
		// indexes just set the same bit again.
		if (!IsAdditiveFeature(feature) || !AvatarFeature.allFeatures.Contains(feature) || !_featureValues.ContainsKey(feature) || valList == null || valList.Count > feature.Options.Count)
			return;

		//Update mask accordingly...
		long mask = 0;
		for (int i = 0; i < valList.Count; i ++)
		{
			mask = mask | (1L << valList[i]);
		}

		_featureValues[feature] = mask;
	}

	/// <summary>
	/// Given the code for an avatar, convert to and store the individual feature values.
	/// </summary>
	/// <param name="avatarCode">Avatar code.</param>
	private void SetCode(long avatarCode)
	{

		// The dictionary is rebuilt, so every feature in allFeatures gets an entry even if the
		// code leaves its bits zero.
		_featureValues = new Dictionary<AvatarFeature, long>();

		//Iterate over and store the values for each feature.
		foreach (AvatarFeature feature in AvatarFeature.allFeatures) 
		{
			//Mask away the rest of the bits, then shift off again.
			long val = ((avatarCode & GenerateMask(feature)) >> GetNumToShift(feature));
			if (IsAdditiveFeature(feature) && val >= feature.Options.Count)
				val = 0;
			else if (!IsAdditiveFeature(feature) && val >= GetTheoreticalMaxValue(feature))
				val = 0;
			_featureValues.Add(feature, val );
		}

		//And now IsMale and IsRobot.
		_isMale = (avatarCode & GENDER_MASK) == GENDER_MASK;
		_isRobot = (avatarCode & ROBOT_MASK) == ROBOT_MASK;
	}

	/// <summary>
	/// Given the saved values of all the features, generate the code number.
	/// </summary>
	/// <returns>The number.</returns>
	private long TranslateToNumber()
	{
		long avatarCode = 0;

		foreach (AvatarFeature feature in AvatarFeature.allFeatures)
		{
			// Each feature's bits sit at its own offset, so OR-ing never mixes fields as long as
			// every value is below 2^width.
			avatarCode = avatarCode | (_featureValues[feature] << GetNumToShift(feature));
		}

		long orMask = 0;
		if (_isMale) orMask = GENDER_MASK;
		if (_isRobot) orMask |= ROBOT_MASK;

		return avatarCode | orMask;
	}

	/// <summary>
	/// Draw a feature.
	/// </summary>
	/// <param name="feature">Feature.</param>
	private void DrawFeature(AvatarFeature feature)
	{
		if (feature == AvatarFeature.JEWELRY || feature == AvatarFeature.SKIN_FEATURES)
		{
			//Grab all the options.
			List<int> opts = GetAdditiveFeatureValue(feature);
			for (int i = 0; i < opts.Count; i ++)
			{
				FeatureOption option = feature.Options[opts[i]];
				DrawOption(option.imageStr, option.position, option.imageIndex, option.numFrames);
			}
		}
		else
		{
			// The stored value is used directly as the option index.
			FeatureOption option = feature.Options[GetFeatureValue(feature)];

			int imageIndex = option.imageIndex;
			int numFrames = option.numFrames;


			if (feature == AvatarFeature.HAIR || feature == AvatarFeature.FACIAL_HAIR)
			{
				//If this hair option is meant to be blank, don't draw it.
				if (option.isEmpty)
					return;

				//First get the image index and frame number for the currently selected hair color.
				FeatureOption hairColorOption = AvatarFeature.HAIR_COLOR.Options[GetFeatureValue(AvatarFeature.HAIR_COLOR)];
				// Hair and facial hair take their frame from the hair colour option, so both
				// always share one colour.
				imageIndex = hairColorOption.imageIndex;
				numFrames = hairColorOption.numFrames;

			}

			DrawOption(option.imageStr, option.position, imageIndex, numFrames);
		}
	}

	/// <summary>
	/// Main drawing method. 
	/// </summary>
	private void DrawOption(string imageStr, Vector2 position, int imageIndex, int numFrames)
	{
		// This path marks an option with no image.
		if (imageStr == "avatars/none")
			return;
		
		// E.g. "avatars/hair/long" becomes sprite "hair-long", and with more than one frame
		// "hair-long-3" for image index 3.
		string name = imageStr.Replace("avatars/", string.Empty).Replace("/", "-");		
		
		if (numFrames > 1)
			name += "-" + imageIndex;

		DrawSprite(name, position);
	}

	private void DrawSprite(string name, Vector2 position)
	{
		GameObject obj = new GameObject();
		obj.transform.SetParent(transform, false);
		AtlasImage img = obj.AddComponent<AtlasImage>();

		img.SetSpriteAndMaterialWithName(name, 0);
		img.SetNativeSize();

		Rect rect = obj.GetComponent<RectTransform>().rect;
		// Centres the native-size sprite in the 350x476 field, then adds the option offset; a
		// sprite exactly 350 wide at x 0 gets no shift.
		float xOffset = ((rect.width - FIELD_WIDTH) / 2f + position.x);
		float yOffset = ((rect.height - FIELD_HEIGHT) / 2f + position.y);
		// Offsets are scaled by lossyScale, and y is subtracted so a positive offset moves the
		// sprite down.
		obj.transform.SetPositionAndRotation(new Vector3(transform.position.x + (xOffset * transform.lossyScale.x), transform.position.y - (yOffset * transform.lossyScale.y), 0), Quaternion.identity);
	}

	/// <summary>
	/// Any value beyond the theoretical max value would require more
	/// bits than the number assigned to that feature in the mapping.
	/// </summary>
	/// <returns>The theoretical max value.</returns>
	/// <param name="feature">Feature.</param>
	private int GetTheoreticalMaxValue(AvatarFeature feature)
	{
		if (feature == null || !AvatarFeature.allFeatures.Contains(feature))
			return 0;

		// Compute 2^(num_bits).
		return (int)System.Math.Pow(2, (double)featureMapToBits[feature]);
	}

	/// <summary>
	/// Generates the mask for the given feature.
	/// </summary>
	/// <returns>The mask.</returns>
	/// <param name="feature">Feature.</param>
	private long GenerateMask(AvatarFeature feature)
	{
		long mask = 0;

		// Mask to extract the relevant features.
		for (int i = 0; i < featureMapToBits[feature]; i ++)
		{
			mask = mask | (1L << i);
		}

		//The starting point should be shifted to the left depending on the features.
		return mask << GetNumToShift(feature);
	}

	private int GetNumToShift(AvatarFeature feature)
	{
		// Amount by which to shift to the left.
		int numToShift = 0;

		//Interpret bit-mask order as order of features in list.
		for (int i = 0; i < AvatarFeature.allFeatures.Count; i ++)
		{
			// The offset is the sum of widths of all features listed before this one; reordering
			// allFeatures or changing a width shifts every later field and changes the meaning of
			// saved codes.
			if (AvatarFeature.allFeatures[i] == feature)
				break;

			numToShift += featureMapToBits[AvatarFeature.allFeatures[i]];
		}
		return numToShift;
	}
}
