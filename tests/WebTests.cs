/*
 * Runs the loader against a local HttpListener that serves files from stubs/webdata. It checks
 * that pictures and shapes download with the progress bar shown, and that failed downloads are
 * only logged. Serve finds the folder holding Jigsaw.sln by walking up from the test binary. It
 * then reserves a free port and answers each request on a background task with the matching file
 * or a 404. RunUntil advances one FRAME every 10 ms until the condition holds or 10 s pass, since
 * downloads finish in real time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class WebTests : Game, IDisposable
{
	readonly HttpListener server = new HttpListener();

	// serves stubs/webdata on a free port of 127.0.0.1
	string Serve()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while(!File.Exists(Path.Combine(dir.FullName, "Jigsaw.sln")))
			dir = dir.Parent;
		var root = Path.Combine(dir.FullName, "stubs", "webdata");
		// Port 0 lets the system pick a free port, and the listener is stopped so that
		// HttpListener can bind it.
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		server.Prefixes.Add(url + "/");
		server.Start();
		Task.Run(() => {
			while(true)
			{
				var context = server.GetContext();
				// The request path is appended to the root, so the served tree mirrors the URL
				// paths.
				var file = root + context.Request.Url.AbsolutePath;
				if(File.Exists(file))
					context.Response.OutputStream.Write(File.ReadAllBytes(file));
				else
					context.Response.StatusCode = 404;
				// Closing the response ends each request, whether a file was found or the status
				// is 404.
				context.Response.Close();
			}
		});
		return url;
	}

	void RunUntil(Func<bool> done)
	{
		for(var clock = Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < 10000; Thread.Sleep(10))
			Run(FRAME);
	}

	void IDisposable.Dispose()
	{
		server.Close();
		// The listener is closed first, then the Game cleanup runs.
		Dispose();
	}

	[Fact]
	public void PictureAndShapeComeFromTheServerWithTheProgressBar()
	{
		scene = Scene.Build(true, Serve());
		Run(FRAME);
		Assert.True(loader.progressBar.gameObject.activeSelf);
		// The progress bar shows after one frame and hides once both the picture and the pieces
		// have arrived.
		RunUntil(() => jigsaw.pieces != null && jigsaw.image != null);
		Run(1);
		Assert.Same(loader.masks[0], jigsaw.mask);
		Assert.Equal(4, jigsaw.pieces.Length);
		Assert.Equal(1024, jigsaw.image.width);
		Assert.Equal(768, jigsaw.image.height);
		Assert.Same(jigsaw.image, jigsaw.creator.imageMaterial.mainTexture);
		Assert.False(loader.progressBar.gameObject.activeSelf);
		var first = jigsaw.image;
		loader.currentImage = 1;
		// ChangeImage is started directly as a coroutine after the index is set, and the test
		// waits for a different texture object.
		loader.StartCoroutine(loader.ChangeImage());
		RunUntil(() => jigsaw.image != first);
		Assert.Equal(1024, jigsaw.image.width);
		Assert.Same(jigsaw.image, jigsaw.creator.pieceMaterials[0].mainTexture);
		// A shape that fails to download is logged, and no game starts without it.
		loader.masks = new JigsawMask[3];
		loader.currentPuzzle = 1;
		loader.NextPuzzle();
		Run(0.1f);
		RunUntil(() => !loader.progressBar.gameObject.activeSelf);
		Run(0.1f);
		Assert.Null(jigsaw.mask);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AMissingPictureIsOnlyLoggedAndTheGameGoesOnWithAPlaceholder()
	{
		PlayerPrefs.SetInt("currentImage", 2);
		scene = Scene.Build(true, Serve());
		loader.numberOfImages = 3;
		RunUntil(() => jigsaw.pieces != null && jigsaw.image != null);
		Run(1);
		// Picture index 2 is not served, so an 8-pixel-wide placeholder is used. The round still
		// starts and its clock drops below 60.
		Assert.Equal(8, jigsaw.image.width);
		Assert.Same(jigsaw.image, jigsaw.creator.imageMaterial.mainTexture);
		Assert.Equal(4, jigsaw.pieces.Length);
		Assert.True(jigsaw.time < 60);
		Assert.Empty(Engine.Exceptions);
	}
}
