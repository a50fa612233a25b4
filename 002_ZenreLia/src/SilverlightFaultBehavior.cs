/*
 * A WCF endpoint behavior, which can also be registered as a configuration behavior extension,
 * adds a dispatch message inspector that rewrites fault replies to HTTP 200 so a Silverlight
 * client can read the fault body. Only the service-side dispatch hook does anything; the client,
 * binding and validation hooks are empty.
 */
using System;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Net;
using DecisionsFramework.ServiceLayer.Utilities;
using System.ServiceModel;

namespace ZenreLia {
	public class SilverlightFaultBehavior : BehaviorExtensionElement, IEndpointBehavior {
		
		public class SilverlightFaultMessageInspector : IDispatchMessageInspector {
			public void BeforeSendReply(ref Message reply, object correlationState) {
				if (reply.IsFault) {
					// change the HTTP StatusCode since Silverlight ignores the response body if it receives a non-Success response
					var property = new HttpResponseMessageProperty();
					property.StatusCode = HttpStatusCode.OK;
					// Assigning a new property replaces any HTTP response property already on the
					// reply, so status or headers set on the old one are dropped.
					reply.Properties[HttpResponseMessageProperty.Name] = property;
				}
			}
			
			public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext) {
				// No correlation state is needed because BeforeSendReply looks only at the reply.
				return null;
			}
		}
		
		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) {
			endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new SilverlightFaultMessageInspector());
		}
		
		public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters) {
		}
		
		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) {
		}
		
		public void Validate(ServiceEndpoint endpoint) {
		}
		
		public override Type BehaviorType {
			get { return typeof(SilverlightFaultBehavior); }
		}
		
		/// <summary>
		/// The configuration system calls this to get the behavior it applies to endpoints.
		/// </summary>
		protected override object CreateBehavior() {
			return new SilverlightFaultBehavior();
		}
	}
}
