/*
 * A WCF service behavior adds one error handler for each service host to every channel dispatcher.
 * The handler logs unhandled exceptions at error level, except while WCFServiceManager reports
 * initialization in progress and except for two framework exception types. ProvideFault maps
 * FrameworkException to its own error code, ArgumentNullException to 1 and other ArgumentException
 * to 2, and turns these into a typed FrameworkFault. Any other error leaves the fault as WCF built
 * it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer;
using System.ServiceModel.Description;
using System.Collections.ObjectModel;

namespace ZenreLia.Utilities
{
	public class UnHandledErrorCatcherBehavior : IServiceBehavior
	{
		private static Log log = new Log("Server");

		public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
		{

		}

		public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
			// One handler instance, named after the hosted service type, is shared by all of this
			// host's dispatchers.
			ServiceErrorHandler handler = new ServiceErrorHandler(serviceHostBase.Description.ServiceType.FullName);
			foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
			{
				if (dispatcher.ErrorHandlers.Contains(handler) == false)
					dispatcher.ErrorHandlers.Add(handler);
			}
		}

		public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{

		}

		private class ServiceErrorHandler : IErrorHandler
		{
			private string serviceTypeName;

			public ServiceErrorHandler(string serviceTypeName)
			{
				this.serviceTypeName = serviceTypeName;
			}

			public bool HandleError(Exception error)
			{
				if (WCFServiceManager.IsInitilizationOn == false)
				{
					if (log.IsErrorEnabled)
					{
						//should not log inejction exception of framework beacause it's being thwron a lot
						if ((error is InitializationInProgressException) == false
							&&	(error is InvalidUserSessionException) == false)
							log.LogError(null, error, string.Format("Error In Service {0} :: Unhandled Service Exception", serviceTypeName));
					}
				}

				// Returning false tells WCF the error was not handled, so WCF keeps its default
				// handling of the session and instance context.
				return false;
			}

			public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
			{
				// Provide method implementation to return friendly faults to the caller.
				int errorCode = -1;
				// An errorCode of -1 marks an error this method does not translate.
				string errorMessage = null;

				log.LogDebug(null, "ProvideFault :: error = {0}", error);

				if (error is FrameworkException)
				{
					log.LogDebug(null, "ProvideFault :: error is a FrameworkException");
					FrameworkException ex = error as FrameworkException;
					errorCode = ex.ErrorCode;
					errorMessage = ex.Message;
				}
				else
				{
					// ArgumentNullException derives from ArgumentException, so it must be tested
					// first. Otherwise it would be mapped to 2.
					if (error is ArgumentNullException)
					{
						log.LogDebug(null, "ProvideFault :: error is ArgumentNullException");
						errorCode = 1;
						errorMessage = error.Message;
					}
					else if (error is ArgumentException)
					{
						log.LogDebug(null, "ProvideFault :: error is ArgumentException");
						errorCode = 2;
						errorMessage = error.Message;
					}
				}

				// For untranslated errors the fault reference is left unchanged.
				if (errorCode != -1)
				{
					FaultException<FrameworkFault> faultEx = new FaultException<FrameworkFault>(
					new FrameworkFault()
					{
						ErrorCode = errorCode,
						Message = errorMessage
					},
					errorMessage);

					// Clients must match this action string to receive the typed FrameworkFault.
					fault = Message.CreateMessage(version, faultEx.CreateMessageFault(), "http://tempuri.org/FrameworkFaultAction");

					log.LogDebug(null, "ProvideFault :: providing framework fault. ErrorCode = '{0}'. Error Message = '{1}'", errorCode, errorMessage);
				}
			}
		}
	}
}
