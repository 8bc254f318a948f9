/*
 * Receives UDP datagrams on one local IPv4 address through a dedicated thread using Winsock
 * overlapped I/O, handing each datagram to an IUdpPortCallback. The thread creates and configures
 * the socket, joins the recorded multicast groups, then loops posting receives and waiting on two
 * events: one set by CloseAsync to stop, one attached to the receive. On a setup failure or loop
 * exit it tears everything down and, unless reconnection is cancelled, starts a fresh thread after
 * five seconds. Multicast membership is kept in a locked set so it can be replayed on every new
 * socket.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Torverex.Fundamentals;
using Torverex.Fundamentals.Memory;
using Torverex.Fundamentals.Timing;
using Torverex.Controllers.Properties;
using Microsoft.Extensions.Logging;

namespace Torverex.Controllers.Net
{
	internal sealed unsafe class Win32UdpPort : NativeUdpPort
	{
		/// <summary>
		/// Marker for no socket; CreateSocket compares against it and DoCleanup restores it.
		/// </summary>
		private readonly nint _invalidSocket = -1;
		
		private readonly ILogger _logger;
		private readonly IUdpPortCallback _udpPortCallback;

		private readonly string _adapterName;
		
		/// <summary>
		/// Groups requested by callers, guarded by its own lock and replayed each time a receive
		/// thread gets a new socket.
		/// </summary>
		private readonly HashSet<uint> _multicastGroups = new HashSet<uint>();

		private nint _completionPort;
		private nint _socket;

		private readonly Unmanaged<WsaOverlapped> _recvOverlapped;
		/// <summary>
		/// Two event handles: index 0 is the stop signal set by CloseAsync, and index 1 is attached
		/// to _recvOverlapped and signalled when a receive completes.
		/// </summary>
		private readonly Unmanaged<nint>          _waitEvents;
		
		public Win32UdpPort([DisallowNull] ILogger logger, [DisallowNull] IUdpPortCallback udpPortCallback, SockAddrIn ipAddress, SockAddrIn subnetMask, ushort port, [DisallowNull] string adapterName)
			: base(ipAddress, subnetMask, port)
		{
			_logger          = logger;
			_udpPortCallback = udpPortCallback;
			_adapterName     = adapterName;
			_waitEvents      = new Unmanaged<nint>(2, 0);
			_recvOverlapped  = new Unmanaged<WsaOverlapped>(1, 0);
			_socket          = _invalidSocket;
			
			var ipAddressString = new IPAddress(ipAddress.Addr.Addr).ToString();
			// The receive thread starts right away; all socket setup happens on that thread, not
			// here.
			ReceiveThread = new Thread(ReceiveThreadProc)
			{
				Name = string.Format(Resources.UdpReceiveThreadName, ipAddressString)
			};
			
			ReceiveThread.Start();
		}
		
		public override void JoinMulticastGroup(uint multicastGroupAddress)
		{
			lock (_multicastGroups)
			{
				// Only a newly added group is joined, so repeated calls do not repeat the socket
				// request.
				if (_multicastGroups.Add(multicastGroupAddress))
				{
					SendJoinMulticastGroupRequest(multicastGroupAddress);
				}
			}
		}

		public override void LeaveMulticastGroup(uint multicastGroupAddress)
		{
			lock (_multicastGroups)
			{
				// Only a group that was recorded is dropped from the socket.
				if (_multicastGroups.Remove(multicastGroupAddress))
				{
					SendLeaveMulticastGroupRequest(multicastGroupAddress);
				}
			}
		}
		
		protected override void ReceiveThreadProc()
		{
			// Both buffers belong to this run of the thread: each datagram is read into the
			// 2048-byte recvBuf and its sender into senderAddress.
			using(var senderAddress = new Unmanaged<SockAddrIn>(1, 0))
			using(var recvBuf       = new Unmanaged<byte>(2048, 0))
			{
				var ipAddressString = new IPAddress(IpAddress).ToString();
				
				var wsaBuf = stackalloc WsaBuf[1];
				wsaBuf->Length = recvBuf.AllocatedSize;
				wsaBuf->Buffer = recvBuf.Item;

				// Every setup failure goes through ReceiveThreadCleanup, which retries on a new
				// thread; only the first failed socket creation in a streak is logged, tracked by
				// FailRetrying.
				if (!CreateSocket(out _socket, LocalIpAddress, true))
				{
					if (!FailRetrying)
					{
						_logger.LogError(Resources.UdpFailCreateSocket, ipAddressString);
						FailRetrying = true;
					}

					ReceiveThreadCleanup();
					return;
				}

				_completionPort = Win32NativeMethods.CreateIoCompletionPort(_socket, IntPtr.Zero, UIntPtr.Zero, 1);
				if (_completionPort == IntPtr.Zero)
				{
					_logger.LogError(Resources.UdpFailCreateIoPort, ipAddressString);
					ReceiveThreadCleanup();
					return;
				}

				*_waitEvents.Item = Win32NativeMethods.WSACreateEvent();
				*(_waitEvents.Item + 1)             = Win32NativeMethods.WSACreateEvent();
				_recvOverlapped.Item->EventHandle = *(_waitEvents.Item + 1);
				if (*_waitEvents.Item == IntPtr.Zero || *(_waitEvents.Item + 1) == IntPtr.Zero)
				{
					_logger.LogError(Resources.UdpFailCreateHandles, ipAddressString);
					ReceiveThreadCleanup();
					return;
				}

				// Discovery is sent only when FailRetrying is false; after a recovery the flag is
				// cleared and the recovery is logged instead, and an exception from the discovery
				// callback is swallowed.
				PortInitialized = true;
				if (FailRetrying)
				{
					_logger.LogInformation(Resources.UdpRecovered, ipAddressString, _adapterName);
					FailRetrying = false;
				}
				else
				{
					try
					{
						_udpPortCallback.SendDiscoveryMessage();
					}
					catch (Exception)
					{
						/* This only fails if it has already been disposed, ignore */
					}
				}

				// Replays every recorded group, since each new socket starts with no memberships.
				lock (_multicastGroups)
				{
					foreach (var multicastGroup in _multicastGroups)
					{
						SendJoinMulticastGroupRequest(multicastGroup);
					}
				}
				
				while (true)
				{
					// The address size is reset on each pass because WSARecvFrom writes the actual
					// length back through it.
					var senderAddressSize  = SockAddrIn.Size;
					uint bytesReceivedFlags = 0;
               
					var bytesReceived = Win32NativeMethods.WSARecvFrom(_socket, wsaBuf, 1, out var receivedBytes, ref bytesReceivedFlags, senderAddress.Item, ref senderAddressSize, _recvOverlapped.Item, IntPtr.Zero); 
               
					// A zero return means the receive completed at once; a nonzero return with any
					// error other than ERROR_IO_PENDING ends the loop, which leads to cleanup and
					// a retry.
					if (bytesReceived != 0 && Marshal.GetLastWin32Error() != Win32Wsa.ERROR_IO_PENDING)
						break;

					if (bytesReceived == 0)
					{
						try
						{
							// Datagrams whose sender address equals the bound local address go to
							// the local handler; callback exceptions are logged and the loop keeps
							// receiving.
							if (senderAddress.Item->Addr.Addr != LocalIpAddress.Addr.Addr)
							{
								_udpPortCallback.HandleReceivedMessage(senderAddress.Item, wsaBuf[0].Buffer, (int) receivedBytes);
							}
							else
							{
								_udpPortCallback.HandleReceivedLocalMessage(wsaBuf[0].Buffer, (int) receivedBytes);
							}
						}
						catch (Exception ex)
						{
							_logger.LogError(ex, Resources.UdpReceiveError, new IPAddress(senderAddress.Item->Addr.Addr).ToString(), ex.Message);
						}
						
						continue;
					}

					// Waits without timeout for either event; index 0 is the stop signal from
					// CloseAsync and -1 is a failed wait, and both end the loop.
					var hasEvent = Win32NativeMethods.WSAWaitForMultipleEvents(2, _waitEvents.Item, false, UInt32.MaxValue, false);
					if (hasEvent is -1 or 0)
						break;

					// Passing true waits for the pending receive to finish; on failure nothing is
					// dispatched and the loop posts a new receive.
					if (Win32NativeMethods.WSAGetOverlappedResult(_socket, _recvOverlapped.Item, out receivedBytes, true, out bytesReceivedFlags))
					{
						try
						{
							if (senderAddress.Item->Addr.Addr != LocalIpAddress.Addr.Addr)
							{
								_udpPortCallback.HandleReceivedMessage(senderAddress.Item, wsaBuf[0].Buffer, (int) receivedBytes);
							}
							else
							{
								_udpPortCallback.HandleReceivedLocalMessage(wsaBuf[0].Buffer, (int) receivedBytes);
							}
						}
						catch (Exception ex)
						{
							_logger.LogError(ex, Resources.UdpReceiveError, new IPAddress(senderAddress.Item->Addr.Addr).ToString(), ex.Message);
						}
					}
				}

				ReceiveThreadCleanup();
			}
		}

		protected override unsafe void CloseAsync()
		{
			// Only signals the stop event; the receive thread does the teardown itself once the
			// wait returns index 0.
			if(PortInitialized && *_waitEvents.Item != IntPtr.Zero)
				Win32NativeMethods.WSASetEvent(*_waitEvents.Item);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			
			// The unmanaged event slots and the overlapped record are freed after the base
			// disposal.
			_waitEvents.Dispose();
			_recvOverlapped.Dispose();
		}

		/// <summary>
		/// Each failed step closes the partly configured socket and returns false with socket set
		/// to the invalid marker, so a caller never receives a half-configured socket.
		/// </summary>
		private bool CreateSocket(out nint socket, SockAddrIn bindAddress, bool dontRoute)
		{
			using(var option = new Unmanaged<int>(1, 0))
			using(var sendBuffering = new Unmanaged<int>(1, 0))
			using(var receiveBuffering = new Unmanaged<int>(1, 0))
			using(var timeToLive = new Unmanaged<int>(1, 0))	
			{
				*option.Item = 1;
				*sendBuffering.Item = 64 * 1024 * 1024;	// 64MB
				*receiveBuffering.Item = 16 * 1024 * 1024;	// 16MB
				*timeToLive.Item = 128;

				// option holds 1 as the on-flag for both Broadcast and DontRoute; the two buffer
				// sizes and the time-to-live of 128 are applied below before binding.
				socket = Win32NativeMethods.CreateSocket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				if(socket == _invalidSocket)
				{
					socket = _invalidSocket;
					return false;
				}
				
				if(Win32NativeMethods.SetSocketOption(socket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, option.Item, option.AllocatedSize) == Win32Wsa.SOCKET_ERROR)
				{
					Win32NativeMethods.CloseSocket(socket);
					socket = _invalidSocket;
					return false;
				}

				if(dontRoute && Win32NativeMethods.SetSocketOption(socket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, option.Item, option.AllocatedSize) == Win32Wsa.SOCKET_ERROR)
				{
					Win32NativeMethods.CloseSocket(socket);
					socket = _invalidSocket;
					return false;
				}
				
				if(Win32NativeMethods.SetSocketOption(socket, SocketOptionLevel.Socket, SocketOptionName.SendBuffer, sendBuffering.Item, sendBuffering.AllocatedSize) == Win32Wsa.SOCKET_ERROR)
				{
					Win32NativeMethods.CloseSocket(socket);
					socket = _invalidSocket;
					return false;
				}
				
				if(Win32NativeMethods.SetSocketOption(socket, SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, receiveBuffering.Item, receiveBuffering.AllocatedSize) == Win32Wsa.SOCKET_ERROR)
				{
					Win32NativeMethods.CloseSocket(socket);
					socket = _invalidSocket;
					return false;
				}

				if (Win32NativeMethods.SetSocketOption(socket, SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, timeToLive.Item, timeToLive.AllocatedSize) == Win32Wsa.SOCKET_ERROR)
				{
					Win32NativeMethods.CloseSocket(socket);
					socket = _invalidSocket;
					return false;
				}

                // Binding is the last step, so a socket is bound only once every option has
                // succeeded.
                if(Win32NativeMethods.Bind(socket, bindAddress, SockAddrIn.Size) == Win32Wsa.SOCKET_ERROR)
				{
					Win32NativeMethods.CloseSocket(socket);
					socket = _invalidSocket;
					return false;
				}

				return true;
			}
		}

		private void SendJoinMulticastGroupRequest(uint multicastGroupAddress)
		{
			var ipMReq = stackalloc IpMReq[1];
			ipMReq->MulticastGroupAddress = multicastGroupAddress;
			ipMReq->InterfaceAddress      = LocalIpAddress.Addr.Addr;
			// The membership request names the group and the local interface address; a failure is
			// logged but not retried.
			if (Win32NativeMethods.SetSocketOption(_socket, SocketOptionLevel.IP, SocketOptionName.AddMembership, ipMReq, IpMReq.Size) == -1)
			{
				_logger.LogError(Resources.UdpFailJoinMulticastGroup, new IPAddress(multicastGroupAddress).ToString(), new IPAddress(LocalIpAddress.Addr.Addr).ToString());
			}
		}

		private void SendLeaveMulticastGroupRequest(uint multicastGroupAddress)
		{
			var ipMReq = stackalloc IpMReq[1];
			ipMReq->MulticastGroupAddress = multicastGroupAddress;
			ipMReq->InterfaceAddress      = LocalIpAddress.Addr.Addr;
			Win32NativeMethods.SetSocketOption(_socket, SocketOptionLevel.IP, SocketOptionName.DropMembership, ipMReq, IpMReq.Size);
		}
		
		/// <summary>
		/// Tears down, then, unless reconnection is cancelled, waits five seconds (cut short by
		/// cancellation) and starts a replacement receive thread, so each failed run leads to
		/// another attempt.
		/// </summary>
		private void ReceiveThreadCleanup()
		{
			DoCleanup();

			if (!ReconnectCancellation.IsCancellationRequested)
			{
				try
				{
					Task.Delay(5000, ReconnectCancellation.Token).Wait();
				}
				catch (TaskCanceledException)
				{
					// ignore
				}
				catch (AggregateException ex) when (ex.InnerExceptions.Count == 1 && ex.InnerExceptions[0] is TaskCanceledException)
				{
					// ignore
				}
			}
			
			// Checked again because cancellation may arrive during the wait.
			if (!ReconnectCancellation.IsCancellationRequested)
			{
				var ipAddressString = new IPAddress(IpAddress).ToString();
				ReceiveThread = new Thread(ReceiveThreadProc)
				{
					Name = string.Format(Resources.UdpReceiveThreadName, ipAddressString)
				};
			
				ReceiveThread.Start();
			}
		}

		private void DoCleanup()
		{
			// The disconnect-all message goes out only when the port is shutting down, not between
			// retries.
			if(ReconnectCancellation.IsCancellationRequested)
				_udpPortCallback.SendDisconnectAll();
			
			PortInitialized = false;

			if(_socket != _invalidSocket)
			{
				Win32NativeMethods.ShutdownSocket(_socket, SocketShutdown.Both);
				Win32NativeMethods.CloseSocket(_socket);
				_socket = _invalidSocket;
			}
			
			if(_completionPort != IntPtr.Zero)
			{
				Win32NativeMethods.CloseHandle(_completionPort);
				_completionPort = IntPtr.Zero;
			}
		   
			// Both event handles are closed and zeroed, so CloseAsync and a later cleanup treat
			// them as absent.
			if(*_waitEvents.Item != IntPtr.Zero)
			{
				Win32NativeMethods.WSACloseEvent(*_waitEvents.Item);
				*_waitEvents.Item = IntPtr.Zero;
			}

			if(*(_waitEvents.Item + 1) != IntPtr.Zero)
			{
				Win32NativeMethods.WSACloseEvent(*(_waitEvents.Item + 1));
				*(_waitEvents.Item + 1) = IntPtr.Zero;
			}

			// Clears the overlapped record, which still held the now-closed receive event handle.
			_recvOverlapped.Clear();
		}
	}
}
