using System;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Diagnostics;

namespace DebugSupport
{
    /// <summary>
    /// Dummy dummy class
    /// </summary>
    public class NullLog : ILog
    {
        public void ShowError(string msg)
        {
        }
        public void ShowInfo(string msg)
        {
        }
        public void ShowError(string format, params object[] list)
        {
        }
        public void ShowInfo(string format, params object[] list)
        {
        }
    }

    /// <summary>
    /// Dummy dummy class
    /// </summary>
    public class DebugLog : ILog
    {
        public void ShowError(string msg)
        {
        }
        public void ShowInfo(string msg)
        {
        }
        public void ShowError(string format, params object[] list)
        {
        }
        public void ShowInfo(string format, params object[] list)
        {
        }
    }

    /// <summary>
    /// Error lines are prefixed with "!!!" so they stand out on the console.
    /// </summary>
    public class ConsoleLog : ILog
    {
        /// <summary>
        /// Shows an error on the message board
        /// </summary>
        /// <param name="msg">error message to show</param> 
        public void ShowError(string msg)
        {
            System.Console.WriteLine("!!!" +msg);
        }
        /// <summary>
        /// Shows information on the message board
        /// </summary>
        /// <param name="msg">information to show</param> 
        public void ShowInfo(string msg)
        {
            System.Console.WriteLine(msg);
        }
        public void ShowError(string format, params object[] list)
        {
            System.Console.WriteLine("!!!" + string.Format(format, list));
        }
        public void ShowInfo(string format, params object[] list)
        {
            System.Console.WriteLine( string.Format(format, list));
        }
    }

    /// <summary>
    /// Debug class to let a client pass log messages to a server
    /// </summary>
    public class SocketLog : ILog
    {
        /// <summary>
        /// Shows an error on the message board
        /// </summary>
        /// <param name="msg">error message to show</param> 
        public void ShowError(string msg)
        {
            // Every message is wrapped as "[log,...]". The receiving ServerSocket splits messages
            // on ']', so a ']' inside the message text ends that message early.
            ClientSocket.Send(string.Format("[log,!!!{0}]",msg));
        }
        /// <summary>
        /// Shows information on the message board
        /// </summary>
        /// <param name="msg">information to show</param> 
        public void ShowInfo(string msg)
        {
            ClientSocket.Send(string.Format("[log,{0}]",msg));
        }
        public void ShowError(string format, params object[] list)
        {
            ClientSocket.Send(string.Format("[log,!!!{0}]", string.Format(format, list)));
        }
        public void ShowInfo(string format, params object[] list)
        {
            ClientSocket.Send(string.Format("[log,{0}]", string.Format(format, list)));
        }
    }

    /// <summary>
    /// A richTextBox that can be used as a log. It implements ILog so per default the Error text
    /// is shown in red. It automatically scrolls to the last entry.
    /// <code>
    /// RichTextBoxLog log;
    /// log.ShowInfo("Information");
    /// </code>
    /// </summary>
    public class RichTextBoxLog : RichTextBox, ILog
    {
        /// <summary>
        /// Creates a Log on a rich textbox.
        /// </summary>
        public RichTextBoxLog():base()
        {
            // Keeps the selection visible when the control loses focus, so scrolling to the caret
            // still shows the newest entry.
            HideSelection = false;
        }
        /// <summary>
        /// Shows an error in the list box.
        /// Error items are red
        /// </summary>
        public void ShowError(string msg)
        {
            AddLogMessage(msg, Color.Red);
        }
        /// <summary>
        /// Shows information on the list box
        /// Normal items are black
        /// </summary>
        public void ShowInfo(string msg)
        {
            AddLogMessage(msg, Color.Black);
        }

        public void ShowError(string format, params object[] list)
        {
            ShowError(string.Format(format, list));
        }
        public void ShowInfo(string format, params object[] list)
        {
            ShowInfo(string.Format(format, list));
        }
        private void AddLogText(string text, Color color)
        {
            // The start offset has to be taken before AppendText, so that exactly the new text
            // gets colored.
            int textindex = Text.Length;    
            if(text.Length > 0)
            {
                AppendText(text);
                Select(textindex, text.Length);
                SelectionColor = color;
                // Collapses the selection to the end and resets the color to black, so text
                // appended later does not inherit the error color.
                Select(Text.Length-1, 0);
                SelectionColor = Color.Black;
                ScrollToCaret();
            }
        }
        private void AddLogMessage(string msg,Color color)
        {
            // Entries are separated by a line break, which is inserted only when the box already
            // has text. This avoids an empty first line.
            if(Text.Length != 0)
            {
                AppendText("\r\n");  
            }  
            AddLogText(msg,color);
        }
    }



    /// <summary>
    /// State for one asynchronous receive. Bytes are read in 256-byte chunks and collected in sb.
    /// </summary>
    public class ClientStateObject 
    {

        public const int BufferSize = 256;
        public Socket workSocket = null;
    
        public byte[] buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder sb = new StringBuilder(); 
    }

    /// <summary>
    /// Static client that sends log messages to a ServerSocket. There is one connection per
    /// process.
    /// </summary>
    public class ClientSocket {
        private static ILog log = null;
        private static String IPaddressString;
        private static int port;
        private static String connectFailureMessage;

        // ManualResetEvent instances signal completion.
        private static ManualResetEvent connectDone = 
            new ManualResetEvent(false);
        private static ManualResetEvent sendDone = 
            new ManualResetEvent(false);
        private static ManualResetEvent receiveDone = 
            new ManualResetEvent(false);

        // The response from the remote device.
        private static String response = String.Empty;

           // The socket
        public static Socket socket = null;

        /// <summary>
        /// Show an error on the log
        /// </summary>
        /// <param name="msg">the message</param>
        public static void ShowError(string msg)
        {
            if (log != null)
                log.ShowError(msg);
        }
        /// <summary>
        /// Show an info message on the log
        /// </summary>
        /// <param name="msg">the message</param>
        public static void ShowInfo(string msg)
        {
            if (log != null)
                log.ShowInfo(msg);
        }

        public static void ShowError(string format, params object[] list)
        {
            if (log != null)
                log.ShowError(string.Format(format,list));
        }
        public static void ShowInfo(string format, params object[] list)
        {
            if (log != null)
                log.ShowInfo(string.Format(format, list));
        }

        public static void StartClient(string IPaddr,int portNumber)
        {
            try
            {
                IPaddressString = IPaddr;
                port = portNumber;
            
                // Connect to a remote device.
                // Establish the remote endpoint for the socket.
                IPHostEntry ipHostInfo = Dns.GetHostEntry(IPaddressString);
                // Uses only the first resolved address. If none is returned, this throws and ends
                // up as a ClientSocketException.
                IPAddress ipAddress = (ipHostInfo.AddressList[0]);
                IPEndPoint remoteEP = new IPEndPoint(ipAddress,port);

                // Create a TCP/IP socket.
                Socket sock = new Socket(ipAddress.AddressFamily,SocketType.Stream, ProtocolType.Tcp);

                // Connect to the remote endpoint.
                socket = null;
                // The reset happens before BeginConnect, so the Set from a callback that
                // completes at once is not lost.
                connectDone.Reset();
                sock.BeginConnect( remoteEP,new AsyncCallback(ConnectCallback), sock);
                connectDone.WaitOne();

                if(socket == null)
                {
                    // The failure text is the message built in ConnectCallback.
                    throw new ClientSocketException(connectFailureMessage);
                }
            
            }
            catch (Exception e)
            {
                ShowError(e.Message);
                // The ClientSocketException thrown above is also caught here and wrapped again
                // with the same message.
                throw new ClientSocketException(e.Message);
            }
        }

        public static void StartClient(string IPaddress,int portNumber, ILog ilog)
        {
            ClientSocket.log = ilog;

            StartClient(IPaddress, portNumber);
        }

        private static void ConnectCallback(IAsyncResult ar)
        {
            try 
            {
                // Retrieve the socket from the state object.
                Socket sock = (Socket) ar.AsyncState;

                // Complete the connection.
                sock.EndConnect(ar);

                ShowInfo("Socket connected to {0}",sock.RemoteEndPoint.ToString());

                //Save socket to static variable
                socket = sock;

                // Releases StartClient, which is blocked on connectDone.
                connectDone.Set();
            }
            catch (Exception e) 
            {
                ShowError(e.Message);
                socket = null;
                connectFailureMessage = string.Format("failed to connect to '{0}' at port {1}\n{2}",
                    IPaddressString,port,e.Message);
                //Allow main thread to continue execute;
                connectDone.Set();
            }
        }


        /// <summary>
        /// Does nothing when not connected. Characters outside ASCII are replaced during encoding.
        /// </summary>
        public static void Send(string data)
        {
            if (socket != null)
            {
                // Convert the string data to byte data using ASCII encoding.
                byte[] byteData = System.Text.Encoding.ASCII.GetBytes(data);

                // Begin sending the data to the remote device.
                socket.BeginSend(byteData, 0, byteData.Length, 0,
                    new AsyncCallback(SendCallback), socket);
            }

        }

        private static void SendCallback(IAsyncResult ar)
        {
            try 
            {
                // Retrieve the socket from the state object.
                Socket sock = (Socket) ar.AsyncState;

                // Complete sending the data to the remote device.
                int bytesSent = sock.EndSend(ar);
                ShowInfo("Sent {0} bytes to server.",bytesSent);

                // Signal that all bytes have been sent.
                sendDone.Set();
            }
            catch (Exception e) 
            {
                ShowError(e.ToString());
                // The error is only logged, since nothing would catch an exception on this
                // thread-pool callback.
            }
        }

        private static void Receive()
        {
            try 
            {
                if (socket != null)
                {
                    // Create the state object.
                    ClientStateObject cso = new ClientStateObject();
                    cso.workSocket = socket;

                    // Begin receiving the data from the remote device.
                    socket.BeginReceive(cso.buffer, 0, ClientStateObject.BufferSize, 0,
                        new AsyncCallback(ReceiveCallback), cso);
                }
            }
            catch (Exception e) 
            {
                Console.WriteLine(e.ToString());
                throw new Exception(e.ToString());
            }
        }

        private static void ReceiveCallback( IAsyncResult ar )
        {
            try 
            {
                // Retrieve the state object and the client socket 
                // from the asynchronous state object.
                ClientStateObject cso = (ClientStateObject) ar.AsyncState;
                Socket sock = cso.workSocket;

                // Read data from the remote device.
                int bytesRead = sock.EndReceive(ar);

                if (bytesRead > 0) {
                    // There might be more data, so store the data received so far.
                    cso.sb.Append(Encoding.ASCII.GetString(cso.buffer,0,bytesRead));

                    // Get the rest of the data.
                    sock.BeginReceive(cso.buffer,0,ClientStateObject.BufferSize,0,
                        new AsyncCallback(ReceiveCallback), cso);
                } 
                else 
                {
                    // All the data has arrived; put it in response.
                    if (cso.sb.Length > 1) 
                    {
                        response = cso.sb.ToString();
                    }
                    // Signal that all bytes have been received.
                    receiveDone.Set();
                }
            }
            catch (Exception e) 
            {
                Console.WriteLine(e.ToString());
                throw new Exception(e.ToString());
            }
        }

        public static void Close()
        {
            // Release the socket.
            if(socket != null)
            {
                // The close marker tells the server to stop reading. The 200 ms sleep gives the
                // asynchronous send time to go out before shutdown.
                Send("[close,]");
                System.Threading.Thread.Sleep(200);
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
                socket = null;
            }
            ShowInfo("ClientSocket.Close()");

        }
        internal class ClientSocketException : Exception
        {
            internal ClientSocketException(string msg):base(msg){}
        }
    }


    public class ServerStateObject 
    {

        // Size of receive buffer.
        public const int BufferSize = 1024;
         
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
         
        // Received data string.
        public StringBuilder sb = new StringBuilder();
         
        // Client socket.
        public Socket workSocket = null;
    }

    /// <summary>
    /// Static log server. It prints each "[log,...]" message it receives to the console.
    /// </summary>
    public class ServerSocket {
        private static int port;
        private static ILog log = null;

        // Thread signal.
        private static ManualResetEvent acceptDone = 
            new ManualResetEvent(false);
        private static ManualResetEvent readDone = new ManualResetEvent(false);
        private static Socket socket;


        /// <summary>
        /// Show an error message to the log
        /// </summary>
        /// <param name="msg">The message</param>
        public static void ShowError(string msg)
        {
            if (log != null)
                log.ShowError(msg);
        }
        /// <summary>
        /// Show an info message to the log
        /// </summary>
        /// <param name="msg">the message</param>
        public static void ShowInfo(string msg)
        {
            if (log != null)
                log.ShowInfo(msg);
        }

        public static void ShowError(string format, params object[] list)
        {
            if (log != null)
                log.ShowError(string.Format(format, list));
        }
        public static void ShowInfo(string format, params object[] list)
        {
            if (log != null)
                log.ShowInfo(string.Format(format, list));
        }


        /// <summary>
        /// Start the server. Blocks until a connection is opened and all information is received 
        /// </summary>
        /// <param name="portNumber">The port number to listen on</param>
        public static void StartListening(int portNumber)
        {
            port = portNumber;
            // Establish the local endpoint for the socket.
            IPHostEntry ipHostInfo = Dns.GetHostEntry("localhost");
            // Uses the first address that "localhost" resolves to, which may be IPv6 or IPv4. The
            // client has to resolve to the same address family.
            IPAddress ipAddress = ipHostInfo.AddressList[0];
            IPEndPoint localEndPoint = new IPEndPoint(ipAddress,port);

            // Create a TCP/IP socket.
            Socket sock = new Socket(ipAddress.AddressFamily,SocketType.Stream, ProtocolType.Tcp);

            // Bind the socket to the local endpoint and listen for incoming connections.
            try 
            {
                    sock.Bind(localEndPoint);
                    sock.Listen(100);

                    // Accepts one client after another. The loop has no exit, so this method only
                    // returns by throwing.
                    while (true) 
                    {
                    // Set the event to nonsignaled state.  
                    acceptDone.Reset();

                    // Start an asynchronous socket to listen for connections.  
                    ShowInfo("Waiting for a connection..."); 
                    sock.BeginAccept(new AsyncCallback(AcceptCallback),sock);

                    // Wait until a connection is made before continuing.
                    acceptDone.WaitOne();
                }
            }
            catch (Exception e) 
            {
                ShowError(e.ToString());
                throw new ServerSocketException(e.Message);
            }
        }

        public static void StartListening(int portNumber, ILog ilog)
        {
            log = ilog;
            StartListening(portNumber);
        }



        /// <summary>
        /// Callback method. Called when a connection is requested.
        /// </summary>
        /// <param name="ar"></param>
        public static void AcceptCallback(IAsyncResult ar)
        {
            // Get the socket that handles the client request.
            try 
            {
                ShowInfo("AcceptCallback");
                Socket listenerSocket = (Socket) ar.AsyncState;
                Socket socket = listenerSocket.EndAccept(ar);
                ServerSocket.socket = socket;
                // Read blocks inside the accept callback until the client sends its close message.
                // Only then is acceptDone set and the next accept started.
                Read();
                acceptDone.Set();
                ShowInfo("AcceptCallback() returns");
            }
            catch (Exception e) 
            {
                ShowError(e.ToString());
                throw new ServerSocketException(e.Message);
            }
        }

        /// <summary>
        /// Start to read data from the socket
        /// </summary>
        public static void Read()
        {
            try 
            {
                ShowInfo("Read");
                ServerStateObject state = new ServerStateObject();
                state.workSocket = socket;
                // Reset before BeginReceive, the same ordering as in StartClient.
                readDone.Reset();
                socket.BeginReceive(state.buffer,0,ServerStateObject.BufferSize,0,new AsyncCallback(ReadCallback), state);
                readDone.WaitOne();
                ShowInfo("Read() returns");
            }
            catch (Exception e) 
            {
                ShowError(e.ToString());
                throw new ServerSocketException(e.Message);
            }
        }

        /// <summary>
        /// Reading callback method. Called when data is received
        /// </summary>
        /// <param name="ar"></param>
        public static void ReadCallback(IAsyncResult ar)
        {
            string data = string.Empty;

            try
            {
                // Retrieve the state object and the handler socket 
                // from the asynchronous state object.
                ServerStateObject state = (ServerStateObject) ar.AsyncState;
                Socket s = state.workSocket;

                // Read data from the client socket. 
                int bytesRead = s.EndReceive(ar);
                
            
                // After the first asynchronous chunk, the rest is read with blocking Receive calls
                // on this callback thread.
                while(true)
                {
                    if (bytesRead > 0)
                    {
                        // There  might be more data, so store the data received so far.
                        state.sb.Append(Encoding.ASCII.GetString(state.buffer,0,bytesRead));

                        // Check for end-of-file tag. If it is not there, read
                        // more data.
                        data = state.sb.ToString();
                    
                        int pos = 0;
                        // A message is complete when ']' is found. Any partial message that
                        // follows stays in sb until more data arrives.
                        while((pos = data.IndexOf("]")) > -1)
                        {
                            //Extract message upto endmarker ']'
                            data = state.sb.ToString(0,pos);
                            // Removes the message together with its ']' terminator from the
                            // buffer.
                            state.sb.Remove(0,pos+1);
                            //Remove message "command"
                            data = data.Replace("[log,","");
                            //Whole message received. First check for close command and skip rest if found. 
                            if(data.IndexOf("[close,") > -1)
                            {
                                ShowInfo("ReadCallback() returns");
                                readDone.Set();
                                return;
                            }
                            Console.WriteLine(data);
                            data = state.sb.ToString();

                        }
                    }
                    // When Receive returns 0 because the peer closed the connection, reading
                    // ends and Read is released.
                    bytesRead = s.Receive(state.buffer);
                    if (bytesRead == 0)
                    {
                        readDone.Set();
                        return;
                    }

                }
            }
            catch (Exception e) 
            {
                ShowError(e.ToString());
                readDone.Set();
            }
        }

        /// <summary>
        /// Write data to socket
        /// </summary>
        /// <param name="handler">The socket that data is written to</param>
        /// <param name="data">data string</param>
        public static void Send(Socket handler, String data)
        {
            // Convert the string data to byte data using ASCII encoding.
            byte[] byteData = Encoding.ASCII.GetBytes(data);

            // Begin sending the data to the remote device.
            handler.BeginSend(byteData,0,byteData.Length,0,new AsyncCallback(SendCallback),handler);
        }

        /// <summary>
        /// Write callback method.
        /// </summary>
        /// <param name="ar"></param>
        private static void SendCallback(IAsyncResult ar)
        {
            try 
            {
                // Retrieve the socket from the state object.
                Socket handler = (Socket) ar.AsyncState;

                // Complete sending the data to the remote device.
                int bytesSent = handler.EndSend(ar);
                ShowInfo("Sent {0} bytes to client.", bytesSent);

                // The connection is closed after one send, so each Send call can be used only once
                // per socket.
                handler.Shutdown(SocketShutdown.Both);
                handler.Close();

            }
            catch (Exception e) 
            {
                ShowError(e.ToString());
            }
        }
        internal class ServerSocketException : Exception
        {
            internal ServerSocketException(string msg):base(msg){}
        }
    }

    public class Trace
    {
        public static string Function(object obj)
        {
            StackTrace st = new StackTrace();
            // Frame 1 is the caller of Function, so the result reads as "TypeName.CallerMethod".
            // Inlining can change which frame this is.
            StackFrame frame = st.GetFrame(1);
            System.Reflection.MethodBase method = frame.GetMethod();
            return obj.GetType().Name + "."+method.Name;
        }
    }
}
