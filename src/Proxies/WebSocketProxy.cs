/*
 * Wraps a WebSocketClient that lives on a Unity GameObject. It subscribes to the client's open,
 * close, message and error events and buffers incoming text in a MessagePool, which battle code
 * drains through message and messageCount. Init creates the client, wires the handlers and starts
 * an async connect, and onOpen receives this proxy once the socket opens. Dispose destroys the
 * client's GameObject, while Close only closes the connection.
 */
using System;
using Core;
using Core.Battle.Message;
using Shared;
using UnityEngine;

namespace Proxies
{
	public class WebSocketProxy : IDisposable
	{
		private WebSocketClient ws;
		private Action<WebSocketProxy> onOpen;

		public Action<object,CloseEventArgs> onClose;

		public static WebSocketProxy Init(string url, string goName, Action<WebSocketProxy> onInit)
		{
			//unityのGameObjectにWebSocketを実装するので
			//アタッチ要求コールバックなしのファクトリに
			WebSocketProxy wsp = new WebSocketProxy(url, goName, onInit);
			// Sets onOpen again, which the constructor already assigned, and starts the connect.
			wsp.InitWebSocketClient(url, onInit);
			return wsp;
		}

		public WebSocketProxy(string url, string goName, Action<WebSocketProxy> onInit)
		{
			ws = WebSocketClient.Create(url,goName);
			onOpen = onInit;
		}

		public void InitWebSocketClient(string url, Action<WebSocketProxy> onInit)
		{
			// The field initializer runs before the constructor, so the pool exists here. Clearing
			// it drops any messages queued by an earlier connection.
			messagePool.Clear();
			onOpen = onInit;

			// Calling this method twice on one instance adds every handler a second time unless
			// RemoveAllDelegate ran in between.
			ws.OnOpen += OnOpen;
			ws.OnClose += OnClose;
			ws.OnMessage += OnMessage;
			ws.OnError += OnError;

			ws.ConnectAsync();
		}

		public void RemoveAllDelegate()
		{
			ws.OnOpen -= OnOpen;
			ws.OnClose -= OnClose;
			ws.OnMessage -= OnMessage;
			ws.OnError -= OnError;
		}

		private void OnOpen(object sender, EventArgs args)
		{
			Debug.Log("ws.OnOpen");
			if( onOpen != null ) onOpen(this);
		}

		//バトル用メッセージ
		private MessagePool messagePool = new MessagePool();

		public string message
		{
			// Each read removes one message, so callers check messageCount before reading.
			get { return messagePool.Dequeue(); }
		}

		public int messageCount
		{
			get { return messagePool.Count; }
		}

		private void OnMessage(object sender, DataEventArgs args)
		{
			string msg = args.Data;
			Debug.Log("ws.OnMessage:"+msg);
			// Incoming text is only queued here; it is handled when the consumer polls message.
			messagePool.Enqueue(msg);

		}

		private void OnError(object sender, MessageEventArgs args)
		{
			string msg = args.Message;
			Debug.LogWarning("ws.OnError error:"+msg);

		}

		private void OnClose(object sender, CloseEventArgs args)
		{
			Debug.Log("ws.OnClose:"+args.Code);
			if( onClose != null ) onClose(sender, args);

		}

		public bool Send(string msg)
		{
			ws.Send(msg);
			// Returns true whatever ws.Send does.
			return true;
		}

		public void EnqueueMessage(string msg)
		{
			// Lets local code inject text into the same queue that server messages use.
			if (messagePool != null)
			{
				messagePool.Enqueue(msg);
			}
		}

		public void Dispose()
		{
			Debug.Log("WebSocketProxy.Dispose");
			if(ws != null) {
				UnityEngine.Object.Destroy(ws.gameObject);
				// After this point Close does nothing, because it checks ws for null.
				ws = null;
			}			else {
				Debug.LogWarning("WebSocketProxy.Dispose: ws == null");
			}
		}

		public void Close()
		{
			if(ws != null) ws.Close();

		}

	}


}
