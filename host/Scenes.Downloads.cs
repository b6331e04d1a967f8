// Downloads: the extra stages come as asset bundles. "Downloader" is the alternative first scene of a streamed
// build (GUIDownloader fetches the bundles it lists, then goes on to the main menu); the main menu's news dialog
// (DialogDownload) and the planet's downloadable stages use the same bundles.
// Where the bundles are is a setting: JELLY_BUNDLES names a base URL (http://127.0.0.1:8000/ or file:///some/folder/),
// by default the folder AssetBundles in the data folder. A bundle file holds a placeholder: the name of its scene.
using System;
using System.IO;
using UnityEngine;

public static partial class Scenes
{
	public const string Downloader = "Downloader";
	// The extra stages of the news dialog, downloadable on the planet (DialogDownload.InitURL's list).
	private static readonly string[] s_DownloadStages = { "Stage0.1", "Stage0.2" };

	static partial void RegisterDownloads()
	{
		StandInDriver.RegisterScene(Downloader, BuildDownloader);
	}

	// The URL of the bundle NAME.assetbundle.
	public static string BundleUrl(string name)
	{
		string url = Environment.GetEnvironmentVariable("JELLY_BUNDLES");
		if (string.IsNullOrEmpty(url)) url = "file://" + Path.GetFullPath(Path.Combine(StandInDriver.DataFolder, "AssetBundles"));
		return url.TrimEnd('/') + "/" + name + ".assetbundle";
	}
	private static bool IsDownloadable(string stage) { return Array.IndexOf(s_DownloadStages, stage) >= 0; }

	// The news dialog's bundles: the extra stages, as scenes (kept in Unity's cache).
	private static DialogDownload.DownloadData[] NewsBundles()
	{
		return Array.ConvertAll(s_DownloadStages, s => new DialogDownload.DownloadData { _DataType = DialogDownload.DownloadData.EDataType.SCENE, _Name = s, _Url = BundleUrl(s) });
	}

	// The boot objects of the title scene, with the download screen in place of the title images.
	private static void BuildDownloader()
	{
		Build.Camera("Main Camera", null, new Vector3(0, 0, -10), 240, 0, ~(1 << Build.LayerLoading), "MainCamera");
		GameObject cover = Build.Go("GUIDownloader");
		GameObject bgr = Build.Go("CoverBackground", cover);
		Build.Add<GUIDownloader>(cover, d =>
		{
			d._GUITextureImage = cover.AddComponent<GUITexture>();
			d._GUITextureImage.texture = Build.Tex("TitleJellyDefenders");
			d._GUITextureBgrnd = bgr.AddComponent<GUITexture>();
			d._GUITextureBgrnd.texture = Build.Tex("TitleBackground");
			// the extra stages, then the music (a plain bundle, saved in the app's Documents)
			GUIDownloader.DownloadData[] stages = Array.ConvertAll(s_DownloadStages, s => new GUIDownloader.DownloadData { _DataType = GUIDownloader.DownloadData.EDataType.SCENE, _Name = s, _Url = BundleUrl(s) });
			d._Bundles = new GUIDownloader.DownloadData[stages.Length + 1];
			stages.CopyTo(d._Bundles, 0);
			d._Bundles[stages.Length] = new GUIDownloader.DownloadData { _DataType = GUIDownloader.DownloadData.EDataType.BUNDLE, _Name = "MusicAndSfx", _Url = BundleUrl("MusicAndSfx") };
		});
		Build.Add<InitSaveGame>(Build.Go("InitSaveGame"));
		LoadingScreen();
		Build.Add<JDGameCenter>(Build.Go("JDGameCenter"));
		Build.Add<JDAchievements>(Build.Go("JDAchievements"));
	}
}
