/*
 * Defines the payload shapes for chat and dungeon-entry push events, and a Unity component that
 * wraps a websocket-sharp socket. Each payload class carries a type string; the chat classes also
 * carry the channel the event arrived on, and every class carries the data for its event.
 * WebSocketClient is found or created by GameObject name through Create, which must run before
 * Connect or ConnectAsync because it sets the url and logger. Connect and ConnectAsync each build
 * a fresh socket and re-raise its open, close, message and error events through the component's
 * own handlers. On the way, the library's argument types are turned into DataEventArgs,
 * MessageEventArgs and a close-code argument.
 */
using UnityEngine;
using UniRx;
using System;
using Core.VO;

namespace Core.Faye.Message
{
    #region ChatMessage
    // 메시지 전송
    [Serializable]
    public class ChatMessage
    {
        public string type;
        public string channel;
        public ChatMessageVO chat_message;
    }
    // 그룹 대화방 이름 변경됨
    public class ChatChangeName
    {
        public string type;
        public string channel;
        public string name;
    }
    // 대화방 멤버 추가됨
    public class ChatAddMember
    {
        public string type;
        public string channel;
        public ChatGroupMemberVO member;
    }
    // 대화방에서 멤버 추방됨
    public class ChatRemoveMember
    {
        public string type;
        public string channel;
        /// <summary>
        /// Only the removed member's id is sent, not a full member record as in ChatAddMember.
        /// </summary>
        public int member_id;
    }
    #endregion
    #region DungeonEntryMessage
    // 입장소 생성됨
    [Serializable]
    public class CreateDungeonEntry
    {
        public string type;
        public DungeonEntryVO dungeon_entry;
    }
    // 입장소 삭제됨
    [Serializable]
    public class DeleteDungeonEntry
    {
        public string type;
        /// <summary>
        /// Deletion carries only the entry id, while create and change carry a whole
        /// DungeonEntryVO.
        /// </summary>
        public int dungeon_entry_id;
    }
    // 입장소 정보 변경됨
    [Serializable]
    public class ChangeDungeonEntry
    {
        public string type;
        public DungeonEntryVO dungeon_entry;
    }
    // 입장소에서 전투 시작됨
    [Serializable]
    public class DungeonEntryStartBattle
    {
        public string type;
        public BattleStartVO battle;
    }
    #endregion
}
public class WebSocketClient : Core.BaseScript
{
    string url;
    /// <summary>
    /// Replaced on every Connect or ConnectAsync call; Send, Close and CloseAsync act on whichever
    /// socket was built last.
    /// </summary>
    WebSocketSharp.WebSocket _socket;
    /// <summary>
    /// The four handlers are invoked straight from the socket's callbacks, so they run on the
    /// socket's thread and must be assigned before connecting.
    /// </summary>
    public EventHandler OnOpen;
    public EventHandler<CloseEventArgs> OnClose;
    public EventHandler<DataEventArgs> OnMessage;
    public EventHandler<MessageEventArgs> OnError;
    WebSocketSharp.Logger _logger;

    public WebSocketSharp.Logger Log
    {
        get
        {
            return _logger;
        }
    }

    /// <summary>
    /// Creates a GameObject with this component, marked to survive scene loads, only when none
    /// named goName exists. In every case the url and logger are overwritten, so a second Create
    /// with the same name returns the same component pointed at the new url.
    /// </summary>
    public static WebSocketClient Create(string url, string goName)
    {
        var go = GameObject.Find(goName);
        if (go == null)
        {
            go = new GameObject(goName, typeof(WebSocketClient));
            DontDestroyOnLoad(go);
        }
        var ws = go.GetComponent<WebSocketClient>();
        ws.url = url;
        ws._logger = new WebSocketSharp.Logger();
        return ws;
    }

    public void Connect()
    {
        // Handlers are attached before Connect so the open event cannot be missed.
        _socket = new WebSocketSharp.WebSocket(url);
        _socket.OnOpen += (object sender, System.EventArgs e) =>
        {
            OnOpen(sender, e);
        };
        _socket.OnClose += (object sender, WebSocketSharp.CloseEventArgs e) =>
        {
            // Only the close code is passed on; the library's reason text is dropped.
            OnClose(sender, new CloseEventArgs(e.Code));
        };
        _socket.OnMessage += (object sender, WebSocketSharp.MessageEventArgs e) =>
        {
            OnMessage(sender, new DataEventArgs(e.Data));
        };
        _socket.OnError += (object sender, WebSocketSharp.ErrorEventArgs e) =>
        {
            OnError(sender, new MessageEventArgs(e.Message));
        };

        // Blocks the calling thread until the websocket handshake completes or fails.
        _socket.Connect();
    }

    public void ConnectAsync()
    {
        _socket = new WebSocketSharp.WebSocket(url);
        _socket.OnOpen += (object sender, System.EventArgs e) =>
        {
            OnOpen(sender, e);
        };
        _socket.OnClose += (object sender, WebSocketSharp.CloseEventArgs e) =>
        {
            OnClose(sender, new CloseEventArgs(e.Code));
        };
        _socket.OnMessage += (object sender, WebSocketSharp.MessageEventArgs e) =>
        {
            OnMessage(sender, new DataEventArgs(e.Data));
        };
        _socket.OnError += (object sender, WebSocketSharp.ErrorEventArgs e) =>
        {
            OnError(sender, new MessageEventArgs(e.Message));
        };

        // The served websocket-sharp's ConnectAsync uses delegate BeginInvoke, which .NET does not
        // support, so the same connect runs on a pool thread.
        System.Threading.Tasks.Task.Run(() => _socket.Connect());
    }

    public void Send(string message)
    {
        _socket.Send(message);
    }

    public void Close()
    {
        _socket.Close();
    }

    public void CloseAsync()
    {
        // Returns without waiting for the close handshake; the OnClose handler reports when it
        // finishes.
        _socket.CloseAsync();
    }
    /// <summary>
    /// Closes and drops the socket before the base disposal, so a second Dispose skips the close.
    /// </summary>
    public override void Dispose()
    {
        if (_socket != null)
        {
            _socket.Close();
            _socket = null;
        }
        base.Dispose();
    }

    /// <summary>
    /// These helpers raise the events with this component as sender, building the argument objects
    /// from plain strings and codes.
    /// </summary>
    void CallbackOnOpen()
    {
        OnOpen(this, EventArgs.Empty);
    }

    void CallbackOnClose(int code)
    {
        OnClose(this, new CloseEventArgs(code));
    }

    void CallbackOnMessage(string message)
    {
        OnMessage(this, new DataEventArgs(message));
    }

    void CallbackOnError(string error)
    {
        OnError(this, new MessageEventArgs(error));
    }

    /// <summary>
    /// Closes the socket when the application exits, so the server sees the connection end.
    /// </summary>
    protected override void OnApplicationQuit()
    {
        Close();
    }
}

/// <summary>
/// Holds the text of one received frame; the Faye transport parses Data as JSON.
/// </summary>
public class DataEventArgs : EventArgs
{
    string _data;

    public DataEventArgs(string data)
    {
        _data = data;
    }

    public string Data
    {
        get
        {
            return _data;
        }
    }
}

/// <summary>
/// Carries the error description from the socket's error event.
/// </summary>
public class MessageEventArgs : EventArgs
{
    string _message;

    public MessageEventArgs(string message)
    {
        _message = message;
    }

    public string Message
    {
        get
        {
            return _message;
        }
    }
}
