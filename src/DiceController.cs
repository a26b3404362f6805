using LORVIVIO.UI;
using UnityEngine;

/// <summary>
/// A die: shows its face on the AtlasImage of its object ("dice1" to "dice6") and tumbles through
/// random faces while Rolling.
/// </summary>
public class DiceController : MonoBehaviour
{
	private int value = 1;
	private bool rolling;

	/// <summary>
	/// The face, 1 to 6; while rolling it is shown once the die stops.
	/// </summary>
	public int Value
	{
		get { return value; }
		set
		{
			this.value = value;
			if (!rolling)
			{
				ShowFace(value);
			}
		}
	}

	public bool Rolling
	{
		get { return rolling; }
		set
		{
			rolling = value;
			ShowFace(this.value);
		}
	}

	/// <summary>
	/// White marks a die still to play, grey one used.
	/// </summary>
	public void SetColor(Color color)
	{
		GetComponent<AtlasImage>().color = color;
	}

	public void Randomize()
	{
		Value = RandomFace();
	}

	void Update()
	{
		if (rolling)
		{
			ShowFace(RandomFace());
		}
	}

	static int RandomFace()
	{
		return Helpers.random.Next(6) + 1;
	}

	void ShowFace(int face)
	{
		GetComponent<AtlasImage>().SetSpriteAndMaterialWithName("dice" + face);
	}
}
