using System;
using System.Text;

namespace BelvaVik.Client
{
    public class ClientClass
    {
        private WebSocket4Net.WebSocket scClient = null;

        public string ConnectionIp;
        public string ConnectionPort;
        
        public BelvaVik.Islemler.IslemTuru IslemTuru;
        public BelvaVik.Islemler.IslemDataTuru IslemDataTuru;
        public BelvaVik.Islemler.LogoDataObjectType LogoFisturu;

        public byte[] returndata_Byte;
        public byte[] returndata_OrjByte;
        public string returndata_String;
        public string returndata_StringError;
        public string downloadfilename;
        public int returndata_updateflag = 0;
        /// <summary>
        /// Blocks the caller until a reply, close or error arrives, or 30 seconds pass. The result
        /// is read from the returndata fields afterwards.
        /// </summary>
        public void PostData(string Data)
        {
            returndata_String = "";
            returndata_StringError = "";
            returndata_Byte = System.Text.Encoding.Default.GetBytes("");
            returndata_OrjByte = System.Text.Encoding.Default.GetBytes("");
            Data_ = Data;
            // Cleared before sending so a flag left over from the previous exchange does not end
            // the wait at once.
            syncFlag = false;
            bool reused = false;

            try
            {
                // Reuses an open socket and waits for its reply below. On the first call scClient
                // is null, the access throws, and the catch falls through to open a new connection.
                if (scClient.State == WebSocket4Net.WebSocketState.Open)
                {
                    SendData();
                    reused = true;
                }
            }
            catch (Exception)
            {

            }

            if (!reused)
            {
                scClient = new WebSocket4Net.WebSocket("ws://" + ConnectionIp + ":" + ConnectionPort, "", null, null, "", "", WebSocket4Net.WebSocketVersion.None);
                scClient.Opened += new EventHandler(scClient_Opened);
                scClient.Closed += new EventHandler(scClient_Closed);
                scClient.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(scClient_Error);
                scClient.MessageReceived += new EventHandler<WebSocket4Net.MessageReceivedEventArgs>(scClient_MessageReceived);
                scClient.DataReceived += new EventHandler<WebSocket4Net.DataReceivedEventArgs>(scClient_DataReceived);
                scClient.Open();
            }
            DateTime datetimenow = DateTime.Now;
            DateTime endtime = datetimenow.AddSeconds(30);
            // Busy-waits, holding a CPU core for up to 30 seconds. The event handlers set syncFlag
            // from another thread.
            while (endtime > datetimenow)
            {
                datetimenow = DateTime.Now;
                if (syncFlag == true)
                {
                    return;
                }
            }
            // Set only when none of the events fired within 30 seconds.
            returndata_String = "Connection Request TimeOut";
            returndata_Byte = System.Text.Encoding.Default.GetBytes("Connection Request TimeOut");
            try
            {
                scClient.Close();
            }
            catch
            {

            }
        }

        public void PostDataClose()
        {
            scClient.Close();
        }

        /// <summary>
        /// The request is sent only after the handshake completes.
        /// </summary>
        private void scClient_Opened(object sender, EventArgs e)
        {
            SendData();
        }

        private void SendData()
        {
            try
            {
                scClient.Send(Data_);
            }
            catch (Exception ex)
            {
                returndata_String = ex.ToString();
                returndata_Byte = System.Text.Encoding.Default.GetBytes(ex.ToString());
            }
        }

        /// <summary>
        /// An event of an earlier socket, such as its late Closed, is not this exchange's.
        /// </summary>
        private void scClient_Closed(object sender, EventArgs e)
        {
            if (sender != scClient) return;
            returndata_StringError = "Connection CLosed";
            syncFlag = true;
        }


        /// <summary>
        /// A single text reply completes the exchange, so the socket is closed after it, before
        /// the waiting caller goes on and could reuse it. That close is no error, so its Closed
        /// event is not handled.
        /// </summary>
        private void scClient_MessageReceived(object sender, WebSocket4Net.MessageReceivedEventArgs e)
        {
            LogCLass_.Log("scClient_MessageReceived: ", e.Message);
            try
            {
                returndata_String = e.Message;
            }
            catch
            {

            }
            try
            {
                scClient.Closed -= scClient_Closed;
                scClient.Close();
            }
            catch
            {

            }
            syncFlag = true;
        }

        /// <summary>
        /// Binary frames are saved under downloadfilename. Writing to a .tmp file first means the
        /// final name appears only once the data is complete. An older file under that name is
        /// deleted first, as Move does not overwrite. The socket is closed as after a text reply.
        /// </summary>
        private void scClient_DataReceived(object sender, WebSocket4Net.DataReceivedEventArgs e)
        {
            try
            {
                System.IO.File.WriteAllBytes(System.Windows.Forms.Application.StartupPath + "\\" + downloadfilename + ".tmp", e.Data);
                System.IO.File.Delete(System.Windows.Forms.Application.StartupPath + "\\" + downloadfilename);
                System.IO.File.Move(System.Windows.Forms.Application.StartupPath + "\\" + downloadfilename + ".tmp", System.Windows.Forms.Application.StartupPath + "\\" + downloadfilename);
            }
            catch
            {

            }

            returndata_OrjByte = e.Data;
            returndata_updateflag = 1;
            LogCLass_.Log("scClient_DataReceived: ", "END");
            try
            {
                returndata_String = "fileend";
            }
            catch
            {

            }
            try
            {
                scClient.Closed -= scClient_Closed;
                scClient.Close();
            }
            catch
            {

            }
            syncFlag = true;
        }


        private void scClient_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            if (sender != scClient) return;
            returndata_StringError = e.Exception.ToString();
            syncFlag = true;
            try
            {
                scClient.Close();
            }
            catch
            {

            }
        }

        private LogCLass LogCLass_ = new LogCLass();
        private bool syncFlag = false;

        private string Data_ = "";

    }
}
