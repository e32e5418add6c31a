/*
 * Delivers incoming JSON messages to callbacks registered under channel names. Set maps each name
 * to a Channel, creating one on the first Subscribe for that name. Each Channel holds a list of
 * Subscriptions and calls their callbacks in the order they were bound. DistributeMessage reads
 * the message's "channel" field and triggers the matching Channel. Messages for names with no
 * entry are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace Faye {
	public class Channel {
		public const string HANDSHAKE = "/meta/handshake";
		public const string CONNECT = "/meta/connect";
		public const string SUBSCRIBE = "/meta/subscribe";
		public const string UNSUBSCRIBE = "/meta/unsubscribe";
		public const string DISCONNECT = "/meta/disconnect";

		private string _name;
		private List<Subscription> _subscriptions = new List<Subscription>();

		public Channel( string name ) {
			_name = name;
		}

		public string name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}

		public void Bind( Subscription subscription ) {
			_subscriptions.Add( subscription );
		}

		public void Unbind() {
			_subscriptions.Clear();
		}

		public bool Unused() {
			return _subscriptions.Count == 0;
		}

		public void Trigger( JsonData message ) {
			// ToList iterates a copy, so a callback that binds or clears subscriptions during
			// delivery does not break the loop.
			foreach( var subscription in _subscriptions.ToList() ) {
				if( subscription.callback != null ) {
					subscription.callback( message );
				}
			}
		}

		public class Set {
			private Dictionary<string, Channel> _channels;

			public Set() {
				_channels = new Dictionary<string, Channel>();
			}

			public List<string> Keys() {
				return _channels.Keys.ToList();
			}

			public void Remove( string name ) {
				_channels.Remove( name );
			}

			public bool HasSubscription( string name ) {
				return _channels.ContainsKey( name );
			}

			/// <summary>
			/// 指定した名前のチャンネルで指定したサブスクリプションオブジェクトを購読する
			/// </summary>
			/// <param name="name">チャンネル名</param>
			/// <param name="subscription">サブスクリプションオブジェクト</param>
			public void Subscribe( string name, Subscription subscription ) {
				// Reusing an existing Channel lets repeated calls add up subscriptions under one
				// name; the same subscription bound twice is called twice.
				_channels[name] = ( HasSubscription( name ) ) ? _channels[name] : new Channel( name );
				var channel = _channels[name];
				channel.Bind( subscription );
			}

			/// <summary>
			/// 指定した名前のチャンネル群に指定したサブスクリプションオブジェクトを購読する
			/// </summary>
			/// <param name="names">チャンネル名群</param>
			/// <param name="subscription">サブスクリプションオブジェクト</param>
			public void Subscribe( List<string> names, Subscription subscription ) {
				foreach( var name in names ) {
					Subscribe( name, subscription );
				}
			}

			/// <summary>
			/// 指定した名前のチャンネルの購読を解除する
			/// </summary>
			/// <param name="name">チャンネル名</param>
			/// <returns>購読解除に成功したときtrue、購読されていないかチャンネルが見つからないときfalse</returns>
			public bool Unsubscribe( string name ) {
				// An unknown name changes nothing and returns false.
				if( !HasSubscription( name ) ) {
					return false;
				}

				var channel = _channels[name];
				channel.Unbind();

				// Unbind has just emptied the list, so the entry is removed and the name no longer
				// receives messages.
				if( channel.Unused() ) {
					Remove( name );
					return true;
				}
				return false;
			}

			public void DistributeMessage( JsonData message ) {
				// Lookup is an exact key match on this field, with no wildcard patterns.
				var channelName = (string)message["channel"];

				if( HasSubscription( channelName ) ) {
					var channel = _channels[channelName];
					channel.Trigger( message );
				}
			}
		}
	}
}
