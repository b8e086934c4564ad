/*
 * Checks the recorder's network interfaces against the shared running recorder: the TCCP text
 * protocol on its fixed port, FTP export to a local Python FTP server started as a child process,
 * and the built-in web server. Each test talks to a real socket and checks what arrives. FTP and
 * web tests choose a free loopback port first. Dispose waits for the recorder to be idle again, so
 * a recording started over the network does not carry over into the next test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FlexPlugIn;
using tuclib.src;
using Xunit;

namespace TReX.Tests
{
	/// <summary>
	/// Joining the collection shares the one recorder and keeps these tests from running alongside
	/// the other classes that use it.
	/// </summary>
	[Collection("Recorder")]
	public class NetTests : IDisposable
	{
		private readonly RecorderFixture m_recorder;

		public NetTests(RecorderFixture recorder)
		{
			m_recorder = recorder;
		}

		public void Dispose()
		{
			m_recorder.Idle();
		}

		/// <summary>
		/// Binding to port 0 lets the OS pick a free port; the listener is stopped at once so the
		/// server under test can take that port.
		/// </summary>
		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>Reads lines until one starts with the prefix.</summary>
		private static string Expect(StreamReader reader, string prefix)
		{
			// Unrelated lines, such as state events, are skipped. Because of the socket's
			// ReceiveTimeout, a silent server makes ReadLine throw an IOException instead of
			// hanging.
			string line;
			while ((line = reader.ReadLine()) != null)
				if (line.StartsWith(prefix))
					return line;
			// Reached when the server closes the stream before any line with the prefix arrives.
			throw new EndOfStreamException("No line " + prefix);
		}

		[Fact]
		public void Tccp_IdentifiesStartsPausesStopsAndTakesMarker()
		{
			// The recorder's TCCP listener is expected on the fixed port 9010.
			using (TcpClient client = new TcpClient("127.0.0.1", 9010))
			{
				client.ReceiveTimeout = 20000;
				StreamReader reader = new StreamReader(client.GetStream());
				StreamWriter writer = new StreamWriter(client.GetStream());
				writer.AutoFlush = true;
				Assert.StartsWith("OK CONNECT 0 \"Connection allowed, welcome !\" name=\"TReX recorder\"", reader.ReadLine());
				// Right after the greeting, the server reports the current recording state.
				Expect(reader, "EVT recordingstate 0 state=");

				writer.WriteLine("IDENTIFY");
				Assert.Contains("info=\"The TReX recorder is a PC application", Expect(reader, "OK IDENTIFY 0 \"Here's my identification information\""));
				writer.WriteLine("CALL RecordingStart");
				// Each CALL is confirmed by a state event rather than an OK line; RecordingStop
				// leads to idle.
				Expect(reader, "EVT recordingstate 0 state=\"" + RECORDING_STATE.RECORDING_STARTING + "\"");
				writer.WriteLine("CALL RecordingPause");
				Expect(reader, "EVT recordingstate 0 state=\"" + RECORDING_STATE.RECORDING_PAUSING + "\"");
				writer.WriteLine("CALL RecordingStop");
				Expect(reader, "EVT recordingstate 0 state=\"" + RECORDING_STATE.RECORDING_IDLE + "\"");
				writer.WriteLine("CALL MarkerAdd id=7 marker=\"Remote marker\"");
				// MarkerAdd is acknowledged with a plain OK CALL line.
				Expect(reader, "OK CALL");
				writer.WriteLine("FUNCTION RecordingStart");
				// The FUNCTION command is rejected with code -1.
				Assert.Equal("ERR FUNCTION -1 \"None supported\"", Expect(reader, "ERR FUNCTION"));
			}
		}

		[Fact]
		public void FtpUpload_LeavesFilesInTemplateDirectory_WrongPasswordGivesError()
		{
			// A unique directory per run; the server subfolder is the FTP root, so uploads can be
			// read back from disk.
			string dir = Path.Combine(Path.GetTempPath(), "trex_ftp_" + Guid.NewGuid().ToString("N"));
			string root = Path.Combine(dir, "server");
			Directory.CreateDirectory(root);
			string wav = Path.Combine(dir, "2024-03-07_9h5m3s_1.wav");
			// Fixed bytes, compared byte for byte after upload to show the file arrives unchanged.
			byte[] audio = { 0x52, 0x49, 0x46, 0x46, 0x00, 0x0d, 0x0a, 0xff, 0x0a };
			File.WriteAllBytes(wav, audio);
			string marker = Path.Combine(dir, "2024-03-07_9h5m3s.txs");
			File.WriteAllText(marker, "<sessionlist/>");
			int port = FreePort();
			ProcessStartInfo info = new ProcessStartInfo(File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3",
				"-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d \"" + root + "\" -u trex -P secret");
			info.UseShellExecute = false;
			info.RedirectStandardError = true;
			using (Process server = Process.Start(info))
			{
				// Reading stderr asynchronously keeps the child from blocking on a full pipe.
				server.BeginErrorReadLine();
				try
				{
					// Polls until the server accepts connections; a failed connect after 20
					// seconds fails the test.
					for (DateTime until = DateTime.Now.AddSeconds(20); ; Thread.Sleep(100))
					{
						try { new TcpClient("127.0.0.1", port).Close(); break; }
						catch (SocketException) { Assert.True(DateTime.Now < until, "No FTP server"); }
					}
					TReX trex = m_recorder.Get<TReX>("m_trex");
					// The export dialog's own commands (MKD, CWD) and the client words of the settings.
					foreach (string[] commands in new[] { new[] { "MKD", "CWD", "2024-03-07/room 1" }, new[] { "mkdir", "cd", "copy" } })
					{
						FrmExport frmExport = new FrmExport(trex, null);
						new FTPUpload(frmExport, new ArrayList { wav }, marker, new Dictionary<string, List<string>>(), "127.0.0.1", port.ToString(),
							"trex", "secret", commands[2], commands[0], commands[1], false).ThreadExport(null);
						// A null Error on the export form means the upload succeeded.
						Assert.Null(frmExport.Error);
						string target = Path.Combine(root, commands[2]);
						Assert.Equal(audio, File.ReadAllBytes(Path.Combine(target, "2024-03-07_9h5m3s_1.wav")));
						Assert.Equal("<sessionlist/>", File.ReadAllText(Path.Combine(target, "2024-03-07_9h5m3s.txs")));
					}

					// With archives, 7za.exe (run from the working directory) zips first and only the ZIP goes up.
					string zip = Path.Combine(dir, "2024-03-07_9h5m3s.zip");
					FrmExport zipped = new FrmExport(trex, null);
					// The dictionary maps each archive path to its member files; the archive is
					// built at that local path before upload.
					new FTPUpload(zipped, new ArrayList { wav }, marker, new Dictionary<string, List<string>> { { zip, new List<string> { wav, marker } } },
						"127.0.0.1", port.ToString(), "trex", "secret", "zip", "MKD", "CWD", true).ThreadExport(null);
					Assert.Null(zipped.Error);
					Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(Path.Combine(root, "zip", "2024-03-07_9h5m3s.zip")));
					// Only the archive reaches the target directory, not its member files.
					Assert.Equal(new[] { "2024-03-07_9h5m3s.zip" }, Directory.GetFiles(Path.Combine(root, "zip")).Select(Path.GetFileName));
					// The recorder's background upload leaves out an archive that the archiver can't make whole (a file is gone)
					new SilentFTPUpload(Guid.NewGuid(), trex, m_recorder.Form, new ArrayList(), null, new Dictionary<string, List<string>> { { Path.Combine(dir, "silent.zip"), new List<string> { wav, Path.Combine(dir, "gone.txs") } } },
						"silent", "127.0.0.1", port.ToString(), "MKD", "CWD", "trex", "secret", 0, true).ThreadExport(null);
					// Because a member file is missing, no target directory is created on the
					// server.
					Assert.False(Directory.Exists(Path.Combine(root, "silent")));

					FrmExport refused = new FrmExport(trex, null);
					new FTPUpload(refused, new ArrayList { wav }, marker, new Dictionary<string, List<string>>(), "127.0.0.1", port.ToString(),
						"trex", "wrong", "refused", "MKD", "CWD", false).ThreadExport(null);
					// A wrong password reports the host and port in the error and creates nothing
					// on the server.
					Assert.Equal("Can't login onto FTP server '127.0.0.1:" + port + "'.", refused.Error);
					Assert.False(Directory.Exists(Path.Combine(root, "refused")));
				}
				finally
				{
					// Runs even when an assertion fails, so the server process and the temporary
					// files do not outlive the test.
					server.Kill();
					Directory.Delete(dir, true);
				}
			}
		}

		[Fact]
		public void WebServer_ServesIndexWithTagsFilled_StartLinkStartsRecording()
		{
			int port = FreePort();
			FlexPlugInLewis lewis = null;
			// Started as RestartLewis starts it; the licence check before it refuses, so this test
			// starts it itself.
			m_recorder.Form.Invoke((MethodInvoker)delegate
			{
				// Created on the window's thread, as the recorder creates it, with the window as
				// its owner.
				lewis = new FlexPlugInLewis(m_recorder.Form, null);
				lewis.ParseAllFileTypes = true;
				// Serves from the working directory, which the fixture set to the output folder.
				lewis.Start(0, port, ".");
			});
			try
			{
				WebClient web = new WebClient();
				// With no proxy, loopback requests go straight to the test server.
				web.Proxy = null;
				string page = web.DownloadString("http://127.0.0.1:" + port + "/");
				// Every server-side include tag must have been replaced by a value.
				Assert.DoesNotContain("<!--#", page);
				Assert.Contains("<td>Channels</td><td>" + m_recorder.Get<TReX>("m_trex").m_channels + "</td>", page);
				Assert.Contains(">" + m_recorder.Get<RECORDING_STATE>("m_recordingState") + "</td>", page);

				// The link's href is HTML-decoded because entities such as &amp; in an attribute
				// must become plain characters before reuse.
				string start = WebUtility.HtmlDecode(Regex.Match(page, "<a href=\"([^\"]*)\">Start</a>").Groups[1].Value);
				page = web.DownloadString("http://127.0.0.1:" + port + "/http/" + start);
				// The state reaches the page asynchronously, so the index is reloaded until the
				// starting state shows, for up to 20 seconds.
				for (DateTime until = DateTime.Now.AddSeconds(20); !page.Contains(">" + RECORDING_STATE.RECORDING_STARTING + "</td>"); Thread.Sleep(200))
				{
					Assert.True(DateTime.Now < until, "The start link did not start a recording");
					page = web.DownloadString("http://127.0.0.1:" + port + "/http/index.html");
				}
				Assert.Contains("bgcolor=\"#FF0000\"", page);

				// Paused and resumed, the state cell shows the recording colour again
				web.DownloadString("http://127.0.0.1:" + port + "/http/index.html?Name=record&Value=pause");
				Assert.True(m_recorder.WaitFor(() => m_recorder.Get<RECORDING_STATE>("m_recordingState") == RECORDING_STATE.RECORDING_PAUSE, 10));
				web.DownloadString("http://127.0.0.1:" + port + "/http/index.html?Name=record&Value=start");
				// Resuming a paused recording puts the recorder in the restart state.
				Assert.True(m_recorder.WaitFor(() => m_recorder.Get<RECORDING_STATE>("m_recordingState") == RECORDING_STATE.RECORDING_RESTART, 10));
				Assert.Contains("bgcolor=\"#FF0000\"", web.DownloadString("http://127.0.0.1:" + port + "/http/index.html"));
				// Stops the recording; Dispose then waits for the recorder to become idle.
				web.DownloadString("http://127.0.0.1:" + port + "/http/index.html?Name=record&Value=stop");
			}
			finally
			{
				// Stops the web server even when an assertion failed, so its port is released.
				lewis.Stop();
			}
		}
	}
}
