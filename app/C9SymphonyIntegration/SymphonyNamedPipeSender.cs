/*
 * Turns intercom, product, button, login, window and audio state into protocol Response messages
 * and publishes them to a named pipe client. Each public method fills one field of a new Response
 * and passes it to Send, which drops the message when the pipe is disconnected and otherwise
 * enqueues the publish on the shared action queue. Inside the queued action, the first message
 * after construction or Reset is preceded by a Version response with Major 2. Each published
 * message, the version included, takes the next value of a shared sequence counter. Reset waits
 * for the queue to empty before restoring the counter and the version flag.
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9LocalController.Protocol;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C9Logging.Contracts;
using C9NamedPipe;
using DrameNix.Common;
using System.IO;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState.Models;
using AudioDeviceChangedInfo = C9LocalController.Protocol.AudioDeviceChangedInfo;
using TraderProductType = C9LocalController.Protocol.TraderProductType;
using DrameNix.Common.ProductType;

namespace C9SymphonyIntegration
{
    /// <summary>
    /// Has no lock of its own: the sequence counter and version flag are read and written only
    /// inside queued actions, apart from Reset, which first spins until the queue count is zero.
    /// </summary>
    public class SymphonyNamedPipeSender : ISymphonyNamedPipeSender
    {
        private readonly ILogService _logService;
        private readonly INamedPipeServer _namedPipeServer;
        private readonly ISymphonyCache _symphonyCache;
        private readonly IConcurrentActionPriorityQueue _queue;
        private readonly IAudioControl _audioControl;
        private readonly IAudioDeviceManager _audioDeviceManager;
        /// <summary>
        /// Becomes true inside the queued action just before the version is published, and becomes
        /// false again only in Reset.
        /// </summary>
        private bool _hasSentVersion;
        /// <summary>
        /// Advanced once per publish attempt, even when the attempt throws. After a Reset, the
        /// first Send gives the version 1 and its response 2, and the next Send gives 3.
        /// </summary>
        private uint _responseSequenceNumber = 1;

        public SymphonyNamedPipeSender(ILogService logService, INamedPipeServer namedPipeServer, ISymphonyCache symphonyCache, IConcurrentActionPriorityQueue queue, IAudioControl audioControl, IAudioDeviceManager audioDeviceManager)
        {
            _logService = logService;
            _namedPipeServer = namedPipeServer;
            _symphonyCache = symphonyCache;
            _queue = queue;
            _audioControl = audioControl;
            _audioDeviceManager = audioDeviceManager;
        }

        /// <summary>
        /// Spins with an empty loop body and no sleep or timeout, so it returns only once the queue
        /// reports a count of zero.
        /// </summary>
        public void Reset()
        {
            // wait until the queue has drained
            while (_queue.Count > 0);

            // Restored only after the drain, so no queued action already in flight can still
            // advance the old numbering.
            _responseSequenceNumber = 1;

            _hasSentVersion = false;
        }

        public void SendJwtRequest()
        {
            // The cached token is cleared at call time, before the request is even queued. This
            // happens even when the pipe is disconnected and nothing is sent.
            _symphonyCache.SymphonyToken = null;

            var response = new C9LocalController.Protocol.Response()
            {
                GetUserJwt = new GetUserJwt()
            };

            this.Send(response);
        }

        public void SendIntercomUserStatus(IDynamicIntercomUser user)
        {
            // The user is mapped now, at call time; the queued action only publishes the finished
            // Response.
            var response = new C9LocalController.Protocol.Response()
            {
                IntercomUserState = new IntercomUserState
                {
                    User = CreateIntercomUser(user),
                    Status = CreateIntercomUserStatus(user.Status),
                }
            };

            this.Send(response);
        }

        public void SendProductType(ProductType productType)
        {
            var response = new C9LocalController.Protocol.Response()
            {
                TraderApplicationType = new TraderApplicationType
                {
                    TraderProductType = CreateTraderProductType(productType),
                }
            };

            this.Send(response);
        }

        private TraderProductType CreateTraderProductType(ProductType productType)
        {
            // Unspecified maps to Enterprise, Omn, Je2 and CHD map to Titan, and every other value,
            // including any added later, falls to Smartkey.
            switch (productType)
            {
                case ProductType.Unspecified:
                    return TraderProductType.Enterprise;
                case ProductType.Omn:
                case ProductType.Je2:
                case ProductType.CHD:
                    return TraderProductType.Titan;
                default:
                    return TraderProductType.Smartkey;
            }
        }

        /// <summary>
        /// Any mode other than Ring means auto answer. Half duplex is set only for AutoSpeaker, so
        /// AutoSpeaker reports both flags as true.
        /// </summary>
        public void SendIntercomAutoAnswer(ReceiveCallMode receiveCallMode)
        {
            // Ring gives false and false, AutoSpeaker gives true and true, and any other mode
            // gives AutoAnswer true and HalfDuplex false.
            var response = new C9LocalController.Protocol.Response()
            {
                IntercomAutoAnswer = new IntercomAutoAnswer
                {
                    AutoAnswer = receiveCallMode != ReceiveCallMode.Ring,
                    HalfDuplex = receiveCallMode == ReceiveCallMode.AutoSpeaker
                }
            };

            this.Send(response);
        }

        public void QueryDynamicIntercomUsersReply(int queryId, IEnumerable<IDynamicIntercomUser> users, int statusCode)
        {
            var response = new C9LocalController.Protocol.Response()
            {
                QueryDynamicIntercomUsersReply = new QueryDynamicIntercomUsersReply
                {
                    QueryId = queryId,
                    StatusCode = statusCode
                }
            };

            // AddRange enumerates users here, so the reply carries the users as they are at call
            // time, not when the queue runs. StatusCode is passed through unchanged.
            response.QueryDynamicIntercomUsersReply.IntercomUsers.AddRange(users.Select(CreateIntercomUser));

            this.Send(response);
        }

        public void QueryIntercomUserStatesReply(int queryId, IEnumerable<IDynamicIntercomUser> users)
        {
            var response = new C9LocalController.Protocol.Response()
            {
                QueryIntercomUserStatesReply = new QueryIntercomUserStatesReply
                {
                    QueryId = queryId
                }
            };

            // Pairs each user with its mapped status, using the same mapping as
            // SendIntercomUserStatus; an empty sequence yields a reply with only the QueryId.
            response.QueryIntercomUserStatesReply.IntercomUserStates.AddRange(users.Select(user => new C9LocalController.Protocol.IntercomUserState
            {
                User = CreateIntercomUser(user),
                Status = CreateIntercomUserStatus(user.Status)
            }));

            this.Send(response);
        }

        public void SendButtonUpdates(IList<C9LocalController.Protocol.ButtonState> buttonStates)
        {
            var response = new C9LocalController.Protocol.Response()
            {
                ButtonUpdates = new C9LocalController.Protocol.ButtonUpdates()
            };

            // Only Updates is filled, so Removals stays empty in this message.
            response.ButtonUpdates.Updates.AddRange(buttonStates);

            this.Send(response);
        }

        public void SendButtonRemoval(C9LocalController.Protocol.ButtonState buttonState)
        {
            var response = new C9LocalController.Protocol.Response()
            {
                ButtonUpdates = new C9LocalController.Protocol.ButtonUpdates()
            };

            // Only the C9RefNumber of the given state goes into the message; its other fields are
            // ignored and the Updates list stays empty.
            var buttonRemoval = new ButtonRemoval
            {
                C9RefNumber = buttonState.C9RefNumber
            };

            response.ButtonUpdates.Removals.Add(buttonRemoval);

            this.Send(response);
        }

        public void SendLoginProcess(LoginStateContext loginStateContext)
        {
            // The context object is placed into the Response without any mapping.
            var response = new C9LocalController.Protocol.Response()
            {
                LoginStateContext = loginStateContext
            };

            this.Send(response);
        }

        public void SendWindowState(bool isVisible)
        {
            var response = new C9LocalController.Protocol.Response()
            {
                WindowState = new WindowState
                {
                    Visible = isVisible
                }
            };

            this.Send(response);
        }

        public void SendAudioDevices(ObservableCollection<IWindowAudioDeviceAdapter> inputDevices, ObservableCollection<IWindowAudioDeviceAdapter> outputDevices)
        {
            var response = new C9LocalController.Protocol.Response()
            {
                AudioDevices = new AudioDevices()
            };

            // A null collection is skipped and leaves that list empty; the other list is still
            // filled and the message is still sent.
            if (inputDevices != null)
            {
                inputDevices.ForEach((device) =>
                {
                    response.AudioDevices.InputDevices.Add(CreateAudioDevice(device));
                });
            }

            if (outputDevices != null)
            {
                outputDevices.ForEach((device) =>
                {
                    response.AudioDevices.OutputDevices.Add(CreateAudioDevice(device));
                });
            }

            this.Send(response);
        }

        public void SendDeviceChanged(DrameNix.Common.Components.Audio.AudioDeviceChangedInfo info)
        {
            // A missing microphone or handset item becomes null through CreateAudioItem. The six
            // default-device targets go through ConvertToSymTarget, and the hoot default is sent
            // in the LargeHootDefaultDevice field.
            var response = new C9LocalController.Protocol.Response()
            {
                AudioDeviceChangedInfo = new AudioDeviceChangedInfo
                {
                    Microphone = this.CreateAudioItem(info.Microphone),
                    LeftHandset = this.CreateAudioItem(info.LeftHandset),
                    RightHandset = this.CreateAudioItem(info.RightHandset),
                    PbxDefaultDevice = this.ConvertToSymTarget(info.PbxDefaultDevice),
                    ShoutDownDefaultDevice = this.ConvertToSymTarget(info.ShoutDownDefaultDevice),
                    IntercomDefaultDevice = this.ConvertToSymTarget(info.IntercomDefaultDevice),
                    CloudDialToneDefaultDevice = this.ConvertToSymTarget(info.CloudDialToneDefaultDevice),
                    LargeHootDefaultDevice = this.ConvertToSymTarget(info.HootDefaultDevice),
                    RingDownDefaultDevice = this.ConvertToSymTarget(info.RingDownDefaultDevice)
                }
            };

            this.Send(response);
        }

        public void SendIntercomDoNotDisturb(bool doNotDisturb)
        {
            var response = new C9LocalController.Protocol.Response()
            {
                IntercomDoNotDisturb = new IntercomDoNotDisturb
                {
                    DoNotDisturb = doNotDisturb
                }
            };

            this.Send(response);
        }

        public void SendIntercomAudioInputLevel()
        {
            // Only the Microphone, LeftHandset and RightHandset targets pick an item; any other
            // target leaves audioItem null and nothing is sent.
            IAudioItem audioItem = null;
            switch (_audioDeviceManager.IntercomDefaultDevice)
            {
                case MineTra.Contracts.AudioDeviceTarget.Microphone:
                    audioItem = _audioDeviceManager.Microphone;
                    break;
                case MineTra.Contracts.AudioDeviceTarget.LeftHandset:
                    audioItem = _audioDeviceManager.LeftHandset;
                    break;
                case MineTra.Contracts.AudioDeviceTarget.RightHandset:
                    audioItem = _audioDeviceManager.RightHandset;
                    break;
            }
            if (null != audioItem)
            {
                // The level is refreshed on the item before InputLevel is read into the message.
                audioItem.UpdateInputOutputLevel();
                var response = new C9LocalController.Protocol.Response()
                {
                    IntercomInputLevel = new IntercomInputLevel
                    {
                        InputLevel = audioItem.InputLevel,
                    }
                };

                this.Send(response);
            }
        }

        public void SendNotificationDevice()
        {
            // Same target-to-item selection as SendIntercomAudioInputLevel, but here the message
            // is sent even when no item matches.
            IAudioItem audioItem = null;
            switch (_audioDeviceManager.NotificationDevice)
            {
                case MineTra.Contracts.AudioDeviceTarget.Microphone:
                    audioItem = _audioDeviceManager.Microphone;
                    break;
                case MineTra.Contracts.AudioDeviceTarget.LeftHandset:
                    audioItem = _audioDeviceManager.LeftHandset;
                    break;
                case MineTra.Contracts.AudioDeviceTarget.RightHandset:
                    audioItem = _audioDeviceManager.RightHandset;
                    break;
            }
            // With no matching item, audioItem?.Output is null and CreateAudioDevice returns null,
            // so Device is sent unset.
            var response = new C9LocalController.Protocol.Response()
            {
                NotificationDevice = new NotificationDevice
                {
                    Device = CreateAudioDevice(audioItem?.Output)
                }
            };

            this.Send(response);
        }

        private void Send(Response response)
        {
            // The first check runs on the caller's thread. A message dropped here never reaches
            // the queue and uses no sequence number.
            if (!_namedPipeServer.IsConnected)
            {
                return;
            }

            _queue.Enqueue(() =>
            {
                // Checked again because the connection can drop between the enqueue and the moment
                // the queue runs this action.
                if (!_namedPipeServer.IsConnected)
                {
                    return;
                }

                // The version goes out before the first message after construction or Reset, and
                // only once.
                if (!_hasSentVersion)
                {
                    var versionResponse = new Response
                    {
                        SequenceNumber = _responseSequenceNumber++,
                        Version = new C9LocalController.Protocol.Version
                        {
                            Major = 2
                        }
                    };
                    try
                    {
                        // The flag is set before Publish. If Publish throws, the version is not
                        // retried on the next message, and its sequence number is already used.
                        _hasSentVersion = true;
                        _namedPipeServer.Publish(versionResponse);
                    }
                    catch (IOException)
                    {
                        _logService.Error($"Pipe was closed while trying to send version");
                        // Returning here drops the pending response as well, so after a failed
                        // version publish the caller's message is never sent.
                        return;
                    }
                }

                // Numbers are assigned when the action runs, not when Send is called. The
                // numbering therefore follows the order in which the queue runs the actions.
                response.SequenceNumber = _responseSequenceNumber++;

                try
                {
                    _namedPipeServer.Publish(response);
                }
                catch (IOException)
                {
                    // Only IOException is caught and logged; the counter has already advanced past
                    // this number. Any other exception from Publish is not caught here.
                    _logService.Error($"Pipe was closed while trying to send a response");
                }
            });
        }

        /// <summary>
        /// UserName is always assigned. FirstName and LastName are set only when non-null, so a
        /// missing name is left at the message default instead of being assigned null.
        /// </summary>
        private static IntercomUser CreateIntercomUser(IDynamicIntercomUser dynamicIntercomUser)
        {
            IntercomUser intercomUser = new IntercomUser
            {
                UserName = dynamicIntercomUser.UserName
            };

            if (dynamicIntercomUser.FirstName != null)
            {
                intercomUser.FirstName = dynamicIntercomUser.FirstName;
            }

            if (dynamicIntercomUser.LastName != null)
            {
                intercomUser.LastName = dynamicIntercomUser.LastName;
            }

            return intercomUser;
        }

        /// <summary>
        /// The six known statuses map one to one, with On_Call becoming OnCall and Voice_Mail
        /// becoming VoiceMail; any other value is reported as Error.
        /// </summary>
        private static IntercomUserStatus CreateIntercomUserStatus(DynamicIntercomUserStatus status)
        {
            switch (status)
            {
                case DynamicIntercomUserStatus.Offline:
                    return IntercomUserStatus.Offline;
                case DynamicIntercomUserStatus.Available:
                    return IntercomUserStatus.Available;
                case DynamicIntercomUserStatus.Busy:
                    return IntercomUserStatus.Busy;
                case DynamicIntercomUserStatus.On_Call:
                    return IntercomUserStatus.OnCall;
                case DynamicIntercomUserStatus.Paging:
                    return IntercomUserStatus.Paging;
                case DynamicIntercomUserStatus.Voice_Mail:
                    return IntercomUserStatus.VoiceMail;
                default:
                    return IntercomUserStatus.Error;
            }
        }

        /// <summary>
        /// A null adapter yields null, so callers can pass optional devices such as
        /// audioItem?.Output straight in. Name becomes Label and Guid becomes Id.
        /// </summary>
        private AudioDevice CreateAudioDevice(IWindowAudioDeviceAdapter device)
        {
            if (null != device)
            {
                return new AudioDevice
                {
                    Label = device.Name,
                    Id = device.Guid
                };
            }
            return null;
        }

        /// <summary>
        /// Targets that have no protocol counterpart become Unspecified.
        /// </summary>
        private AudioDeviceTarget ConvertToSymTarget(MineTra.Contracts.AudioDeviceTarget target)
        {
            // Only Microphone, LeftHandset and RightHandset have protocol counterparts, and
            // Microphone is renamed Mic.
            switch (target)
            {
                case MineTra.Contracts.AudioDeviceTarget.Microphone:
                    return AudioDeviceTarget.Mic;
                case MineTra.Contracts.AudioDeviceTarget.LeftHandset:
                    return AudioDeviceTarget.LeftHandset;
                case MineTra.Contracts.AudioDeviceTarget.RightHandset:
                    return AudioDeviceTarget.RightHandset;
            }
            return AudioDeviceTarget.Unspecified;
        }

        /// <summary>
        /// A null item yields null. Otherwise its input and output adapters go through
        /// CreateAudioDevice, DeviceDestination is converted to a protocol target, and the three
        /// levels are copied unchanged.
        /// </summary>
        private AudioItem CreateAudioItem(IAudioItem item)
        {
            if (null != item)
            {
                return new AudioItem
                {
                    Input = this.CreateAudioDevice(item.Input),
                    Output = this.CreateAudioDevice(item.Output),
                    Target = this.ConvertToSymTarget(item.DeviceDestination),
                    MicLevel = item.MicLevel,
                    InputLevel = item.InputLevel,
                    OutputLevel = item.OutputLevel
                };
            }
           return null;
        }
   }
}
