namespace NorbeTix.UI
{
	/// <summary>
	/// A control that shows an image set by ImageExtenders.SetSource and wants to know how loading it
	/// went (for example to flag a broken image as a validation issue).
	/// </summary>
	public interface ISilverImageContainer
	{
		void ImageLoaded();

		void ErrorLoadingImage();

		void ImageNotFound();
	}
}
