/*
 * Serves ad JSON and images from a fresh temporary folder, boots the game and checks which slots
 * the manager keeps for the in-game banners and the pre-close banners. Serve points WWW_ROOT at
 * that folder, so each WWW the game opens reads a file there instead of the web. The root name
 * carries a new GUID per test instance, and Dispose deletes the folder again. The last test never
 * calls Serve, so it runs on the cleared WWW_ROOT that Fixture leaves and reads the www folder
 * beside the build.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class AdBannerTests : Fixture, System.IDisposable
{
	readonly string root = Path.Combine (Path.GetTempPath (), "ads-" + System.Guid.NewGuid ());

	public void Dispose ()
	{
		if (Directory.Exists (root))
			Directory.Delete (root, true);
	}

	void Serve (string path, string text)
	{
		Directory.CreateDirectory (Path.GetDirectoryName (Path.Combine (root, "ads.example", path)));
		File.WriteAllText (Path.Combine (root, "ads.example", path), text);
		System.Environment.SetEnvironmentVariable ("WWW_ROOT", root);
	}

	/// <summary>
	/// Each object ends in a comma, so callers trim the last one or close the array with another
	/// entry.
	/// </summary>
	static string Slot (string id, string image)
	{
		return "{\"slotid\":\"" + id + "\",\"adurl\":\"http://ads.example/go/" + id + "\",\"imgurl\":\"http://ads.example/img/" + image + "\"},";
	}

	[Fact]
	public void BannersKeepTheSlotsOfThePickedCharacter ()
	{
		// The slots "a", "xa", "9a" and "1e" are decoys that do not fit the 0 to 4 index plus
		// letter pattern of the others; the letter the manager picked is read back from the last
		// character of GetAdURL (1).
		string slots = Slot ("a", "1.png") + Slot ("xa", "1.png") + Slot ("9a", "1.png") + Slot ("1e", "1.png");
		foreach (char code in "abcd")
			for (int i = 0; i < 5; i++)
				slots += Slot (i.ToString () + code, i + ".png?size=" + code);
		Serve ("ad/47.json", "{\"slots\":[" + slots.TrimEnd (',') + "]}");
		for (int i = 0; i < 5; i++)
			Serve ("img/" + i + ".png", "");
		Boot ();
		Engine.Run (10);
		string picked = manager.GetAdURL (1).Substring (manager.GetAdURL (1).Length - 1);
		Assert.Contains (picked, "abcd");
		for (int i = 0; i < 5; i++)
			Assert.Equal ("http://ads.example/go/" + i + picked, manager.GetAdURL (i));
		// Image 0 is served yet banner 0 stays null, and the expected names lack the "?size="
		// query of the slot's imgurl.
		Assert.Null (manager.GetBannerTexture (0));
		for (int i = 1; i < 5; i++)
			Assert.Equal ("http://ads.example/img/" + i + ".png", manager.GetBannerTexture (i).name);

		Texture kept = manager.GetBannerTexture (4), replaced = manager.GetBannerTexture (3);
		File.Delete (Path.Combine (root, "ads.example/img/4.png"));
		manager.resetBannerData ();
		Engine.Run (10);
		Assert.Same (kept, manager.GetBannerTexture (4));
		Assert.NotSame (replaced, manager.GetBannerTexture (3));
	}

	[Fact]
	public void PreCloseBannersTakeTheirSlotFromTheLastCharacter ()
	{
		// The trailing "{}" is an entry with no fields, and "q2" breaks the leading-letter
		// pattern; the test expects index 2 to take it anyway.
		Serve ("ad/2.json", "{\"slots\":[" + Slot ("p4", "4.png") + Slot ("p0", "0.png") + Slot ("p1", "1.png") + Slot ("q2", "2.png?a=b") + Slot ("p3", "3.png") + "{}]}");
		for (int i = 1; i < 3; i++)
			Serve ("img/" + i + ".png", "");
		Boot ();
		Engine.Run (10);
		Assert.Equal ("http://ads.example/go/q2", manager.GetPreAdURL (2));
		Assert.Equal ("http://ads.example/go/p0", manager.GetPreAdURL (0));
		// Only images 1 and 2 exist, so slot 3's fetch fails and its texture is expected to stay
		// null.
		Assert.Null (manager.GetPreBannerTexture (0));
		Assert.Equal ("http://ads.example/img/2.png", manager.GetPreBannerTexture (2).name);
		Assert.NotNull (manager.GetPreBannerTexture (1));
		Assert.Null (manager.GetPreBannerTexture (3));
	}

	[Fact]
	public void AMissingOrBrokenAdFileEndsOnlyThatFetch ()
	{
		Serve ("ad/47.json", "not json");
		int open = WWW.open;
		Boot ();
		Engine.Run (10);
		Assert.Equal (open, WWW.open);
		Assert.Equal (1, Count ("WindowMainMenu(Clone)"));
		Assert.Null (manager.GetBannerTexture (1));
	}

	[Fact]
	public void TheExampleServerFillsEveryBanner ()
	{
		Boot ();
		Engine.Run (10);
		for (int i = 1; i < 5; i++)
			Assert.NotNull (manager.GetBannerTexture (i));
		for (int i = 1; i < 4; i++)
			Assert.NotNull (manager.GetPreBannerTexture (i));
	}
}
