/*
 * Flashes a VCP file onto a connected reader. Each VCP tag is loaded into the reader, read back
 * and possibly accepted; afterwards, if exactly one firmware image or custom binary data tag was
 * accepted, that payload is streamed in blocks. DoDownload runs inside a connect/disconnect pair
 * and picks the simple or the detailed tag loop from a setting. All steps share _prog, so steps
 * are added to it before they are reported. User decisions (image choice, passwords, key places,
 * permission places) go out through ImageQueryEvent and AcceptTagQueryEvent, whose handlers get
 * AcceptTag, GetKeyInfo and GetLcProjectIdPermission as callbacks into the reader.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FlasherBL.SM6000;

namespace FlasherBL.VCP
{
    public class CFlasherVCP : CFlasher
    {
        /// <summary>
        /// Progress counter for one DoDownload run, created there and grown by AddSteps in each
        /// phase; every other method that reports progress relies on it being set.
        /// </summary>
        CProgress _prog;

        /// <summary>
        /// The A4K platform offers only 38400 and 115200; every other platform also offers 1000000.
        /// </summary>
        public override uint[] SupportedBaudrates
        {
            get 
            {
                if (((CFlasherFileVCP)FlasherFile).Platform == (byte)CVcpDesignator.EPlatform.A4K)
	            {
		             return new uint[] { 38400, 115200 };
	            }
                return new uint[] { 38400, 115200, 1000000 };
            }
        }

        /// <summary>
        /// USB is refused only for the A4K platform.
        /// </summary>
        public override bool SupportsUsb
        {
            get
            {
                if (((CFlasherFileVCP)FlasherFile).Platform == (byte)CVcpDesignator.EPlatform.A4K)
                {
                    return false;
                }
                return true;
            }
        }

        public CFlasherVCP(string fileName)
        {
            FlasherFile = new CFlasherFileVCP(fileName);
        }

        /// <summary>
        /// Returns the message shown to the user on success. Any exception, including a cancel,
        /// leaves through the finally block so the reader is always disconnected once Connect was
        /// reached.
        /// </summary>
        protected override string DoDownload()
        {
            try
            {
                string completionMessage = "VCP download done";
                bool unknownTagFound = false;
                // A fresh file object is parsed from the same path, so AcceptRequired flags and
                // accept statuses set during this run land on this instance and not on
                // FlasherFile.
                CFlasherFileVCP fileVcp = new CFlasherFileVCP(FlasherFile.Filename);
                _prog = new CProgress(2, 2);

                ReportProgress(_prog.Step(), "Connecting reader ..");
                Reader.Connect();

                if (fileVcp.itemList.Count > 0)
                {
                    int selectedImageIndex = 0;
                    // With a single image no dialog is shown and index 0 is used; with several,
                    // anything other than OK aborts the download.
                    if (fileVcp.itemList.Count > 1 && QueryImage(fileVcp.itemList, ref selectedImageIndex) != DialogResult.OK)
                    {
                        throw new CDownloadException(CDownloadException.EType.VCP_DL_CANCELED);
                    }
                    // Only the chosen image's tag is marked for acceptance, which is what later
                    // lets exactly one image tag report an OK accept status.
                    fileVcp.VcpTags[fileVcp.itemList[selectedImageIndex].TagIndex].AcceptRequired = true;
                    // Reserves one step per 128-byte block plus two, matching the start and reset
                    // steps of DownloadImage; a 4096-byte image reserves 32 + 2 = 34 steps.
                    _prog.AddSteps(100, (fileVcp.itemList[selectedImageIndex].ImageSize / 128) + 2);
                }

                // Simple mode is the only path that can report tags unknown to the reader;
                // detailed mode leaves unknownTagFound false.
                if (CSettingsBL.Instance.VcpFlasherType == CSettingsBL.EVcpFlasherType.Simple)
                {
                    unknownTagFound = DoSimpleDownload(fileVcp.VcpTags);
                }
                else
                {
                    DoDetailedDownload(fileVcp.VcpTags);
                }

                // Firmware is flashed only when exactly one image tag (LBL_FWDL_IMAGE) reports an OK
                // accept status; zero or several accepted tags skip the flash.
                List<CVcpTag> acceptedImages = fileVcp.VcpTags.FindAll(x => x.ID == (byte)ETag.LBL_FWDL_IMAGE && x.IsAcceptTagStatusOK);
                if (acceptedImages.Count == 1)
                {
                    // The download item is matched to the accepted tag by tag index; if none
                    // matches, nothing is flashed and the plain VCP message stays.
                    CDownloadItem image = fileVcp.itemList.Find(x => x.TagIndex == acceptedImages[0].Index);
                    if (image != null)
                    {
                        PreDownloadChecks(image);
                        DownloadImage(_prog, image.GetDownloadBlocks(128, 128));
                        completionMessage = "VCP and firmware image successfully downloaded.\r\nPlease wait some seconds until reader has updated.";
                    }
                }
                // The same rule applies to custom binary data tags (DL_CUSTOM_BIN_DATA), which are sent in
                // blocks of 0xC0 bytes.
                acceptedImages = fileVcp.VcpTags.FindAll(x => x.ID == (byte)ETag.DL_CUSTOM_BIN_DATA && x.IsAcceptTagStatusOK);
                if (acceptedImages.Count == 1)
                {
                    CDownloadItem image = fileVcp.itemList.Find(x => x.TagIndex == acceptedImages[0].Index);
                    if (image != null)
                    {
                        // Unlike the firmware path, no pre-download checks and no reset are done
                        // for custom binary data.
                        DownloadCBD(_prog, image.GetDownloadBlocks(0xC0, 0x10));
                        completionMessage = "VCP and custom binary data successfully downloaded.";
                    }
                }

                if (unknownTagFound)
                {
                    // Appended to whichever success message was chosen above, so it also follows a
                    // firmware or custom data message.
                    completionMessage += "\r\nSkipped VCP tags unknown to the reader!\r\nSee the log file for details.";
                }
                
                ReportProgress(100, "VCP download done");

                return completionMessage;
            }
            finally
            {
                Reader.Disconnect();
            }

        }

        /// <summary>
        /// Loads each tag, reads it back, then accepts it where needed, and returns whether any tag
        /// was unknown to the reader. Returns early, with the remaining tags never loaded, once the
        /// reader reports that it removed all VCP keys.
        /// </summary>
        bool DoSimpleDownload(List<CVcpTag> tagList)
        {
            CVcpLoadParse.EType loadSlice = CVcpLoadParse.EType.FIRST_HOST_SLICE;
            // Two progress steps per tag, one for load and one for get; five tags add ten steps.
            _prog.AddSteps(100, 2 * tagList.Count);
            bool unknownTagFound = false;

            // get chip ID of reader
            CGetChipID getChipIdCmd = new CGetChipID(Reader);
            // The chip ID is read once up front so the restricted tags below can be compared
            // without another round trip.
            getChipIdCmd.TxRx();
            CByteArray readerChipId = new CByteArray(getChipIdCmd.ChipID);

            foreach (var vcpTag in tagList)
            {
                ReportProgress(_prog.Step(), string.Format("Load VCP tag {0} ({1}) ..", vcpTag.ID, vcpTag.Name));
                CVcpLoadParse loadParseCmd = new CVcpLoadParse(Reader, loadSlice, vcpTag.GetLoadParseData());
                // Only the first tag goes out as FIRST_HOST_SLICE; every later tag is sent as
                // NEXT_HOST_SLICE.
                loadSlice = CVcpLoadParse.EType.NEXT_HOST_SLICE;
                // MAC check tags accept status 0x85 as well, but then ask the user whether to go
                // on; Cancel throws and ends the download.
                if (vcpTag.ID == (byte)ETag.MAC_CHECK || vcpTag.ID == (byte)ETag.MAC_CHECK_AND_TLV_END)
                {
                    if (loadParseCmd.TxRx(0x83, 0x84, 0x85, 0x86, 0x89) == 0x85)
                    {
                        string frameMessage = new CFrameException(loadParseCmd.Status, loadParseCmd.StatusName, loadParseCmd.ResponseName).Message;
                        if (QueryUser(frameMessage + "\r\n\nThis status may be returned if the required VCP key was just removed. Press OK to ignore or Cancel to abort VCP download", "VCP Download",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                        {
                            throw new Exception("VCP download cancelled");
                        }
                    }
                }
                else if (loadParseCmd.TxRx(0x83, 0x84, 0x86, 0x89) == 0x89)
                {
                    unknownTagFound = true;
                }

                ReportProgress(_prog.Step(), string.Format("Get VCP tag {0} ({1}) ..", vcpTag.ID, vcpTag.Name));
                // A get status of 0x84 marks the tag as unknown and skips any accept for it.
                if (GetTag(vcpTag, 0x84) == 0x84)
                {
                    unknownTagFound = true;
                }
                else
                {
                    //Tags 34 and 35 are only accepted when reader chip ID and chip ID from file are equal!
                    if ((vcpTag.ID == (byte)ETag.REMOVE_VCP_KEY_RESTRICTED || vcpTag.ID == (byte)ETag.SET_MIFARE_FLAG_RESTRICTED) &&
                        !readerChipId.Equals(vcpTag.GetTagData))
                    {
                        ReportProgress(_prog.Current, string.Format("Accept VCP tag {0} ({1}) skipped: chip ID mismatch", vcpTag.ID, vcpTag.Name));
                    }
                    else
                    {
                        // Tags not marked AcceptRequired are loaded and read back only; among
                        // image tags, only the selected one is marked.
                        if (vcpTag.AcceptRequired)
                        {
                            ReportProgress(_prog.Current, string.Format("Accept VCP tag {0} ({1}) ..", vcpTag.ID, vcpTag.Name));
                            CVcpAcceptTag acceptTagCmd = new CVcpAcceptTag(Reader, (uint)vcpTag.Index, vcpTag.AcceptTagCmdInfo.Data);

                            DialogResult queryResult = DialogResult.OK;
                            switch (vcpTag.ID)
                            {
                                // reader removes all keys with accept parameter 1, ignores it other than that.
                                case (byte)ETag.REMOVE_VCP_KEY_RESTRICTED:
                                    // Status 1 moves straight on to the next tag, skipping
                                    // CheckForCancel; any other status means the reader dropped
                                    // all keys, so the download stops here with the tags seen so
                                    // far.
                                    if (acceptTagCmd.TxRx(1) == 1)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        QueryUser("Reader has removed all VCP keys.\r\nFlasher Pro now terminates VCP download without loading any following VCP tags",
                                        "VCP Download", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        return unknownTagFound;
                                    }

                                case (byte)ETag.PASSWORD:
                                case (byte)ETag.LBL_PASSWORD:
                                    queryResult = QueryAcceptTag(EAcceptTagType.Password, vcpTag);
                                    break;

                                case CConfigAppCmd.TAG_USERVCP_READER:
                                case CConfigAppCmd.TAG_USERVCP_PICOPASS:
                                case CConfigAppCmd.TAG_USERVCP_ISO14443A:
                                case CConfigAppCmd.TAG_MOBILE_KEYSET:
                                case CConfigAppCmd.TAG_DELETE_MOBILE_KEYSET:
                                case CConfigAppCmd.TAG_USERVCP_MAD_KEY_SET:
                                case CConfigAppCmd.TAG_USERVCP_MAD_KEY_SET_UID:
                                case CConfigAppCmd.TAG_USERVCP_MAD_KEY_SET_WITH_CHALLENGE:
                                case CConfigAppCmd.TAG_2ND_GEN_MOBILE_KEYSET:
                                case CConfigAppCmd.TAG_DELETE_2ND_GEN_MOBILE_KEYSET:
                                case CConfigAppCmd.TAG_2ND_GEN_USER_KEY:
                                case CConfigAppCmd.TAG_LC_MESSAGE_KEY:
                                case CConfigAppCmd.TAG_2ND_GEN_USER_TXPK:
                                    queryResult = QueryAcceptTag(EAcceptTagType.KeyPlace, vcpTag);
                                    break;
                                case (byte)ETag.LBL_LC_PROJ_ID_PERM:
                                    queryResult = QueryAcceptTag(EAcceptTagType.LcProjectIdPermissionPlace, vcpTag);
                                    break;

                                default:
                                    // Tags whose accept takes data go to the user; tags that take
                                    // none are accepted directly without a dialog and the tag
                                    // takes the reader's answer.
                                    if (vcpTag.AcceptTagCmdInfo.MaxDataLength > 0)
                                    {
                                        queryResult = QueryAcceptTag(EAcceptTagType.GenericAccept, vcpTag);
                                    }
                                    else
                                    {
                                        acceptTagCmd.TxRx();
                                        vcpTag.Update(acceptTagCmd);
                                    }
                                    break;
                            }
                            // Only Cancel aborts; any other dialog result lets the loop go on to
                            // the next tag.
                            if (queryResult == DialogResult.Cancel)
                            {
                                throw new CDownloadException(CDownloadException.EType.VCP_DL_CANCELED);
                            }
                        }
                        CheckForCancel();
                    }
                }
            }
            return unknownTagFound;
        }


        /// <summary>
        /// Loads tags one by one and, after each load, lets the user step back through earlier tags
        /// with Retry and forward again with OK until the newest loaded tag is reached. Every move
        /// reads the tag back from the reader before asking again.
        /// </summary>
        void DoDetailedDownload(List<CVcpTag> tagList)
        {
            int lastIndex = 0;
            CVcpLoadParse.EType loadSlice = CVcpLoadParse.EType.FIRST_HOST_SLICE;
            _prog.AddSteps(100, tagList.Count * 2);

            for (int i = 0; i < tagList.Count; i++)
            {
                ReportProgress(_prog.Step(), string.Format("Load VCP tag {0} ({1}) ..", tagList[i].ID, tagList[i].Name));
                CVcpLoadParse loadParseCmd = new CVcpLoadParse(Reader, loadSlice, tagList[i].GetLoadParseData());
                // No status here is treated as fatal for the listed values, so the loop goes on to
                // the get/accept dialog even for tags the reader rejected.
                loadParseCmd.TxRx(0x81, 0x83, 0x84, 0x85, 0x86, 0x89);
                // Marks the newest loaded tag; moving forward stops once i comes back to it.
                lastIndex = i;
                for (; ; )
                {
                    ReportProgress(_prog.Step(), string.Format("Get/Accept VCP tag {0} ({1}) ..", tagList[i].ID, tagList[i].Name));
                    GetTag(tagList[i]);

                    var queryType = EAcceptTagType.GenericAcceptGetNext;
                    // Stepping back is offered only above the reader's StartIndex, so the first
                    // tag of the slice shows only accept and get next.
                    if (i > loadParseCmd.StartIndex)
                    {
                        queryType = EAcceptTagType.GenericGetPreviousAcceptGetNext;
                    }

                    var queryResult = QueryAcceptTag(queryType, tagList[i]);
                    if (queryResult == DialogResult.Cancel)
                    {
                        throw new CDownloadException(CDownloadException.EType.VCP_DL_CANCELED);
                    }
                    else if (queryResult == DialogResult.Retry)
                    {
                        // Retry moves to the previous tag. Progress goes back 3 and the next pass
                        // adds 1, a net of -2, which is one tag's two steps.
                        i--;
                        _prog.Step(-3);
                    }
                    else
                    {
                        // OK on the newest tag leaves the inner loop to load the next one; OK on
                        // an earlier tag moves one tag forward, adding 1 step here and 1 on the
                        // next pass.
                        if (lastIndex <= i)
                        {
                            break;
                        }
                        i++;
                        _prog.Step();
                    }
                }
                loadSlice = CVcpLoadParse.EType.NEXT_HOST_SLICE;
                CheckForCancel();
            }
        }

        /// <summary>
        /// Reads a tag back from the reader, using the SM4000 command on A4K and the SM6000 command
        /// otherwise. Frame errors are swallowed, so the tag is always updated and the caller
        /// decides on the raw status; DoSimpleDownload passes 0x84 as an extra good status and
        /// treats a return of 0x84 as an unknown tag.
        /// </summary>
        byte GetTag(CVcpTag tag, params byte[] goodStatus)
        {
            if (((CFlasherFileVCP)FlasherFile).Platform == (byte)CVcpDesignator.EPlatform.A4K)
            {
                var cmd = new SM4000.CVcpGetTag(Reader, (uint)tag.Index);
                try { cmd.TxRx(goodStatus); }
                catch (CFrameException) { /* ignore */ }
                tag.Update(cmd);
                return cmd.Status;
            }

            var cmd6000 = new SM6000.CVcpGetTag(Reader, (uint)tag.Index);
            try { cmd6000.TxRx(goodStatus); }
            catch (CFrameException) { /* ignore */ }
            tag.Update(cmd6000);
            return cmd6000.Status;
        }

        /// <summary>
        /// Given to the accept dialog as a callback; frame errors are swallowed so the dialog reads
        /// the result from the updated tag instead of catching an exception.
        /// </summary>
        void AcceptTag(CVcpTag tag)
        {
            CVcpAcceptTag cmd = new CVcpAcceptTag(Reader, (uint)tag.Index, tag.AcceptTagCmdInfo.Data);
            try { cmd.TxRx(); }
            catch (CFrameException) { /* ignore */ }
            tag.Update(cmd);
        }

        /// <summary>
        /// Throws when the reader's product ID is not among the image's allowed targets or when its
        /// minimum OS version is above the image's. If the OS product ID would change, it asks the
        /// user, and anything but OK throws. Adds three progress steps.
        /// </summary>
        void PreDownloadChecks(CDownloadItem image)
        {
            ReportProgress(_prog.Step(), "Reading target info ..");

            var getinfo = new CSwdlGetInfo(Reader, image.ImageOsPID);
            getinfo.TxRx();

            // Images with download version 3 are matched against the downloaded OS PID; every
            // other version is matched against the chip PID.
            var pidToCheck = getinfo.ChipPid;
            if (image.DLImageVersion == 3)
                pidToCheck = getinfo.DownloadedPid;

            ReportProgress(_prog.Step(), "Verifying target product ID ..");
            if (!image.AllowedTargetIDs.Exists(a => a == pidToCheck))
            {
                if (image.DLImageVersion == 3)
                {
                    throw new Exception(string.Format("Product mismatch. Download not possible to target OS_PID {0}.",
                    CEnumUtils.GetDescription((typeof(CFlasherFile6000.EOsPid)), getinfo.DownloadedPid)));
                }
                else
                {
                    throw new Exception(string.Format("Product mismatch. Download not possible to target HW_PID {0}.",
                        CEnumUtils.GetDescription((typeof(CFlasherFile6000.EHwPid)), getinfo.ChipPid)));
                }
            }

            ReportProgress(_prog.Step(), "Verifying target minimum image OS version ..");
            // IgnoreProductID skips both the minimum version check and the product ID change
            // prompt, but not the allowed target check above.
            if (image.IgnoreProductID == false && image.ImageOsVersion < getinfo.MinImgOsVersion)
            {
                throw new Exception(string.Format("Target reader requires minimum image OS version of V{0}",
                    CUtils.VersionUIntToString(getinfo.MinImgOsVersion, 4, true)));
            }
            if (image.IgnoreProductID == false && image.ImageOsPID != getinfo.DownloadedPid)
            {
                if (QueryUser(string.Format("Downloading will change the OS product ID from {0} to {1}.\n\n",
                    CEnumUtils.GetDescription(typeof(CFlasherFile6000.EOsPid), getinfo.DownloadedPid),
                    CEnumUtils.GetDescription(typeof(CFlasherFile6000.EOsPid), image.ImageOsPID)) +
                    "Proceed with download?", "Firmware Download",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                {
                    throw new Exception("Firmware download cancelled");
                }

            }
        }

        /// <summary>
        /// Sends start, then each block flagging the last one, then resets the reader. The steps
        /// taken here match the blocks + 2 reserved in DoDownload; a cancel between blocks stops
        /// before the reset.
        /// </summary>
        void DownloadImage(CProgress prog, List<byte[]> imageBlocks)
        {
            ReportProgress(_prog.Step(), "Starting firmware download ..");
            var start = new CSwdlStart(Reader);
            start.TxRx();

            for (int ii = 0; ii < imageBlocks.Count; ii++)
            {
                CheckForCancel();
                ReportProgress(prog.Step(), "Downloading block " + (ii+1).ToString() + " ..");
                var data = new CSwdlData(Reader, imageBlocks[ii], (ii == imageBlocks.Count - 1));
                data.TxRx();
            }
            ReportProgress(prog.Step(), "Resetting reader ..");
            var reset = new CApplState(Reader, CApplState.ESubCmd.RESET);
            reset.TxRx();
        }

        /// <summary>
        /// Same block sequence as DownloadImage with the custom data commands, but without a reset
        /// at the end.
        /// </summary>
        void DownloadCBD(CProgress prog, List<byte[]> imageBlocks)
        {
            ReportProgress(_prog.Step(), "Starting custom binary data download ..");
            var start = new CCddlControl(Reader);
            start.TxRx();

            for (int ii = 0; ii < imageBlocks.Count; ii++)
            {
                CheckForCancel();
                ReportProgress(prog.Step(), "Downloading block " + (ii + 1).ToString() + " ..");
                var data = new CCddlData(Reader, imageBlocks[ii], (ii == imageBlocks.Count - 1));
                data.TxRx();
            }
        }

        #region implementation of delegates

        /// <summary>
        /// Delegate: Get key info for VCP_KEY_PLACE request
        /// </summary>
        /// <param name="keyplace">Key place index</param>
        /// <returns>Key info struct</returns>
        CKeyInfo GetKeyInfo(byte keyplace)
        {
            byte type;
            byte kdf;

            ReportProgress(_prog.Current, string.Format("Getting info of key index {0} ..", keyplace));

            CGetUserKey userKeyCmd = new CGetUserKey(Reader, keyplace);
            // 0x80 is listed as a good status so it does not throw; when IsStatusOk is false, the
            // place is reported as SECOND_PLACE with KDF 0.
            userKeyCmd.TxRx(0x80);
            if (userKeyCmd.IsStatusOk)
            {
                type = userKeyCmd.Type;
                kdf = userKeyCmd.Kdf;
            }
            else
            {
                type = (byte)CKeyInfo.EType.SECOND_PLACE;
                kdf = 0;
            }

            return new CKeyInfo(type, kdf, keyplace);
        }

        /// <summary>
        /// Delegate: Get LC project ID permission info for VCP_LC_PROJECT_ID_PERMISSION_PLACE request
        /// </summary>
        /// <param name="place">Permission place index</param>
        /// <returns>Permission info struct</returns>
        CPermissionInfo GetLcProjectIdPermission(byte place)
        {
            ReportProgress(_prog.Current, string.Format("Getting LC Project ID permission at IDB place {0} ..", place));

            var cmd = new CGetLcProjectIdPermission(Reader, place);
            cmd.TxRx();

            return new CPermissionInfo(cmd.LcProjectID, place);
        }


        /// <summary>
        /// Without a handler, the accept is not sent at all and OK is returned, so the download
        /// simply continues.
        /// </summary>
        DialogResult QueryAcceptTag(EAcceptTagType type, CVcpTag tag)
        {
            if (this.AcceptTagQueryEvent != null)
            {      
                object[] args = { type, tag, (AcceptTagDelegate)AcceptTag, (GetKeyInfoDelegate)GetKeyInfo, (GetLcProjectIdPermissionDelegate)GetLcProjectIdPermission };               
                return (DialogResult)this.ClientInvoke(this.AcceptTagQueryEvent, args);
            }
            return DialogResult.OK;
        }

        DialogResult QueryImage(List<CDownloadItem> imageList, ref int selectedIndex)
        {
            if (this.ImageQueryEvent != null)
            {
                // The second slot receives the handler's ref selectedIndex; it is read back after
                // the call.
                object[] args = { imageList, null };
                DialogResult ret = (DialogResult)this.ClientInvoke(this.ImageQueryEvent, args);
                selectedIndex = (int)args[1];
                return ret;
            }
            return DialogResult.OK;
        }

        #endregion

        #region event declarations
        /// Delegates ///
        public delegate void AcceptTagDelegate(CVcpTag tag);
        public delegate CKeyInfo GetKeyInfoDelegate(byte keyplace);
        public delegate CPermissionInfo GetLcProjectIdPermissionDelegate(byte place);

        /// Event Types ///
        public delegate DialogResult AcceptTagQuery(EAcceptTagType type, CVcpTag tag, AcceptTagDelegate acceptTagDelegate, 
            GetKeyInfoDelegate getKeyInfoDelegate, GetLcProjectIdPermissionDelegate lcProjectIdPermissionDelegate);
        public delegate DialogResult ImageQuery(List<CDownloadItem> imageList, ref int selectedIndex);

        /// Enums ///
        public enum EAcceptTagType
        {
            KeyPlace,
            Password,
            GenericAccept,
            GenericAcceptGetNext,
            GenericGetPreviousAcceptGetNext,
            LcProjectIdPermissionPlace,
        }

        /// Properties ///
        public AcceptTagQuery AcceptTagQueryEvent { get; set; }
        public ImageQuery ImageQueryEvent { get; set; }
        #endregion
    }
}
