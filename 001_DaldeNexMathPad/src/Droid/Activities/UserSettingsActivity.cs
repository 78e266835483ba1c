/*
 * Lets the signed-in user view, replace or remove an account avatar. OnCreate fills the username
 * and email from Global.CurrentUser, loads the avatar bytes through GetAvatar, and shows either
 * the decoded image or a placeholder drawn from the username. Tapping the avatar opens a dialog:
 * gallery pick and camera capture go through ChangePhoto and its permission checks, and Remove
 * goes to RemovePhotoButtonOnClick. Picked or captured images come back in OnActivityResult, which
 * compresses them to JPEG in _avatar and calls Save to upload them and set a result intent
 * carrying the bytes. The camera output path survives activity recreation through
 * OnSaveInstanceState and OnCreate.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Media;
using Java.IO;
using Android.Net;
using Android.Content.PM;
using Refractored.Controls;

namespace DaldeNex.MathPad.Droid.Activities
{

    [Activity(Label = "MathStudio",
  Icon = "@drawable/icon",
  NoHistory = false)]
    public class UserSettingsActivity : AppCompatActivity
    {

        /// <summary>
        /// Requested all at once when no rationale is due; CheckRequestPermissions tests these same
        /// three one by one.
        /// </summary>
        private readonly string[] PermissionsReadFiles =
        {
            Manifest.Permission.Camera,
            Manifest.Permission.ReadExternalStorage,
            Manifest.Permission.WriteExternalStorage
        };

        CoordinatorLayout layout;
        CircleImageView _imageView;
        Android.App.AlertDialog alertDialog;


        /// <summary>
        /// Request code shared by every permission request made here.
        /// </summary>
        readonly int RequestId = 0;
        /// <summary>
        /// PickImageId and PickPhotoId are the request codes OnActivityResult uses to tell a
        /// gallery pick from a camera capture, so the two values must differ.
        /// </summary>
        public static readonly int PickImageId = 1000;
        public static readonly int PickPhotoId = 2000;

        /// <summary>
        /// JPEG bytes of the current avatar. Null means loading failed, and Remove sets an empty
        /// array; OnCreate and the dialog treat both as no avatar.
        /// </summary>
        private byte[] _avatar;
        /// <summary>
        /// Camera output file. MakePhoto sets it, OnCreate restores it from saved state, and
        /// OnActivityResult reads it back.
        /// </summary>
        Java.IO.File _file;
        /// <summary>
        /// Folder for camera files. CreateDirectoryForPictures sets it before the camera button
        /// gets its handler, so MakePhoto always finds it set.
        /// </summary>
        Java.IO.File _dir;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // A screen made again while the camera was open finds its output file in the saved state.
            if (bundle?.GetString("CameraFile") != null)
            {
                _file = new Java.IO.File(bundle.GetString("CameraFile"));
            }
            SetContentView(Resource.Layout.user_settings);
            var toolbar = (Android.Support.V7.Widget.Toolbar)FindViewById(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SetTitle(Resource.String.Account);

            layout = FindViewById<CoordinatorLayout>(Resource.Id.userSettingsLayout);

            // With no current user, only the layout is shown; _imageView stays null and no click
            // handler is attached.
            if (Global.CurrentUser != null)
            {
                var username = Global.CurrentUser.Username;
                var email = Global.CurrentUser.Email;
                // GetAvatar reports failures itself and returns null, so the screen still opens
                // and shows the placeholder.
                _avatar = GetAvatar();

                FindViewById<TextView>(Resource.Id.userSettingsUsername).Text = username;
                FindViewById<TextView>(Resource.Id.userSettingsEmail).Text = email;
                _imageView = FindViewById<CircleImageView>(Resource.Id.userSettingsAvatar);
                _imageView.Click += ImageViewOnClick;

                try
                {
                    Bitmap bitmap;
                    // Both null and zero-length bytes fall through to the generated placeholder.
                    if (_avatar != null && _avatar.Any())
                    {
                        bitmap = BitmapFactory.DecodeByteArray(_avatar, 0, _avatar.Length);
                    }
                    else
                    {
                        var color = ContextCompat.GetColor(this, Resource.Color.SilverChalice);
                        bitmap = ProfileImageDrawing.GetProfileImage(username, new Android.Graphics.Color(color), Resources);
                    }

                    _imageView.SetImageBitmap(bitmap);
                }
                catch (Exception ex)
                {
                    // Decode or draw errors are logged and shown as a toast rather than thrown, so
                    // the screen stays open.
                    Analytics.OnException("Unable to display user avatar", ex);

                    MessageBox.ShowToastError(this, GetString(Resource.String.OperationFailure));
                }
            }
        }

        private void ImageViewOnClick(object sender, EventArgs eventArgs)
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            var view = LayoutInflater.Inflate(Resource.Layout.choose_photo, null);
            builder.SetView(view);
            builder.SetCancelable(true);
            // Kept in a field so the button handlers can cancel the dialog after acting.
            alertDialog = builder.Create();

            TextView changePhotoButton = view.FindViewById<TextView>(Resource.Id.ChangePhotoButton);
            TextView removePhotoButton = view.FindViewById<TextView>(Resource.Id.RemovePhotoButton);

            // Hide Remove when there is nothing to remove, using the same null-or-empty rule as
            // OnCreate.
            if (_avatar == null || !_avatar.Any())
            {
                removePhotoButton.Visibility = ViewStates.Gone;
            }

            changePhotoButton.Click += ChangePhotoButtonOnClick;
            removePhotoButton.Click += RemovePhotoButtonOnClick;

            // The camera button gets a click handler only when some activity can handle image
            // capture; otherwise tapping it does nothing.
            if (IsThereAnAppToTakePictures())
            {
                CreateDirectoryForPictures();
                TextView makePhotoButton = view.FindViewById<TextView>(Resource.Id.MakePhotoButton);
                makePhotoButton.Click += MakePhotoButtonOnClick;
            }

            // Skip showing the dialog while the activity is finishing.
            if (IsFinishing)
            {
                return;
            }

            alertDialog.Show();
        }

        /// <summary>
        /// Uploads on a worker task, then back in the continuation caches the bytes on CurrentUser
        /// and sets an Ok result with them under UserAvatar. It is async void, so callers do not
        /// wait; errors are caught here and shown as a toast.
        /// </summary>
        private async void Save()
        {
            try
            {
                await Task.Factory.StartNew(() =>
                {
                    Global.Api.SaveAvatar(_avatar);
                });

                // Reached only after the upload succeeds; a failed upload leaves both the cache
                // and the result unchanged.
                Global.CurrentUser.AvatarMini = _avatar;

                var intent = new Intent(this, typeof(MainActivity));
                intent.PutExtra("UserAvatar", _avatar);
                SetResult(Result.Ok, intent);
            }
            catch (Exception ex)
            {
                Analytics.OnException("An error has occurred while saving settings.", ex);
                MessageBox.ShowToastError(this, GetString(Resource.String.OperationFailure));
            }
        }

        private async void Remove()
        {
            try
            {
                // Set before the delete call, so _avatar reads as empty even if the deletion
                // fails.
                _avatar = new byte[0];

                await Task.Factory.StartNew(() =>
                {
                    Global.Api.DeleteAvatar();
                });

                // The cached copy becomes null, while the result extra below carries the empty
                // array.
                Global.CurrentUser.AvatarMini = null;

                var intent = new Intent(this, typeof(MainActivity));
                intent.PutExtra("UserAvatar", _avatar);
                SetResult(Result.Ok, intent);
            }
            catch (Exception ex)
            {
                Analytics.OnException("An error has occurred while removing avatar.", ex);
                MessageBox.ShowToastError(this, GetString(Resource.String.OperationFailure));
            }
        }

        private void RemovePhotoButtonOnClick(object sender, EventArgs eventArgs)
        {
            try
            {
                var color = ContextCompat.GetColor(this, Resource.Color.SilverChalice);
                // The placeholder is drawn before the async Remove runs; Remove is not awaited, so
                // this catch sees only synchronous errors.
                var bitmap = ProfileImageDrawing.GetProfileImage(Global.CurrentUser.Username, new Android.Graphics.Color(color), Resources);
                _imageView.SetImageBitmap(bitmap);
                Remove();
            }
            catch (Exception ex)
            {
                Analytics.OnException("An error has occurred while removing user avatar.", ex);
                throw;
            }
            finally
            {
                // Closes the dialog on success and also while the exception is rethrown.
                alertDialog.Cancel();
            }
        }

        private void ChangePhotoButtonOnClick(object sender, EventArgs eventArgs)
        {
            // The dialog is cancelled right after, whether or not the picker actually opens, for
            // example while permissions are still pending.
            ChangePhoto(GetPhoto);

            alertDialog.Cancel();
        }

        private void MakePhotoButtonOnClick(object sender, EventArgs eventArgs)
        {
            ChangePhoto(MakePhoto);

            alertDialog.Cancel();
        }

        private void ChangePhoto(Action action)
        {
            try
            {
                // Before API 23 (M), permissions are granted at install, so the action runs
                // directly.
                if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                {
                    action();
                }
                else
                {
                    CheckRequestPermissions(action);
                }
            }
            catch (Exception ex)
            {
                Analytics.OnException("An error has occurred changing user photo.", ex);
                MessageBox.ShowToastError(this, GetString(Resource.String.OperationFailure));
            }
        }

        private void GetPhoto()
        {
            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            // The result arrives in OnActivityResult under PickImageId.
            StartActivityForResult(Intent.CreateChooser(intent, "Select photo"), PickImageId);
        }

        private void MakePhoto()
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            // A new Guid gives each capture its own file name inside _dir.
            _file = new Java.IO.File(_dir, String.Format("DaldeNexPict_{0}.jpg", Guid.NewGuid()));
            _file.SetWritable(true);
            _file.SetReadable(true);
            Android.Net.Uri outputFileUri;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                //  Android 7.0+
                outputFileUri = FileProvider.GetUriForFile(this, Application.Context.PackageName + ".provider", _file);
            }
            else
            {
                outputFileUri = Android.Net.Uri.FromFile(_file);
            }

            intent.PutExtra(MediaStore.ExtraOutput, outputFileUri);
            intent.PutExtra("android.intent.extra.screenOrientation", 0);
            StartActivityForResult(intent, PickPhotoId);
        }

        private byte[] GetAvatar()
        {
            try
            {
                return Global.Api.GetAvatar();
            }
            catch (Exception ex)
            {
                Analytics.OnException("An error has occurred while loading account photo.", ex);

                MessageBox.ShowToastError(this, GetString(Resource.String.OperationFailure));

                return null;
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (_file != null)
            {
                // Saves the path so that, if the activity is recreated during capture,
                // OnActivityResult still knows which file to read.
                outState.PutString("CameraFile", _file.Path);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                // Only the gallery branch checks data. The camera branch reads the file given as
                // ExtraOutput and does not use data.
                if (requestCode == PickImageId && resultCode == Result.Ok && data != null)
                {
                    // The full-size bitmap is shown. Only the stored bytes are JPEG at quality 50.
                    Bitmap bitmap = MediaStore.Images.Media.GetBitmap(ContentResolver, data.Data);
                    using (MemoryStream stream = new MemoryStream())
                    {
                        bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 50, stream);

                        _avatar = stream.ToArray();
                    }

                    _imageView.SetImageBitmap(bitmap);

                    Save();
                }

                if (requestCode == PickPhotoId && resultCode == Result.Ok)
                {
                    base.OnActivityResult(requestCode, resultCode, data);
                    // Broadcasts a media scan request for the new file.
                    var intent = new Intent(Intent.ActionMediaScannerScanFile);
                    var uri = Android.Net.Uri.FromFile(_file);
                    intent.SetData(uri);
                    SendBroadcast(intent);
                    // The avatar view's height is passed as the width bound and the screen height
                    // as the height bound; for example 300 and 1920.
                    int screenHeight = Resources.DisplayMetrics.HeightPixels;
                    int imgWidth = _imageView.Height;
                    Bitmap bitmap = LoadAndResizeBitmap(_file.Path, imgWidth, screenHeight);
                    Matrix matrix = new Matrix();
                    // Applies the EXIF orientation, so a photo whose pixels are stored unrotated
                    // displays upright.
                    matrix.SetRotate(GetRotation(_file.AbsolutePath));
                    bitmap = Android.Graphics.Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                    // Makes a mutable ARGB_8888 copy of the rotated bitmap before it is compressed
                    // and displayed.
                    bitmap = bitmap.Copy(Android.Graphics.Bitmap.Config.Argb8888, true);

                    using (MemoryStream stream = new MemoryStream())
                    {
                        bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 50, stream);

                        _avatar = stream.ToArray();
                    }

                    _imageView.SetImageBitmap(bitmap);
                    Save();
                }
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to change user avatar.", ex);
                MessageBox.ShowException(this, ex);
            }
        }

        /// <summary>
        /// Decodes in two passes: the first reads only the dimensions, and the second decodes with
        /// a sample size. Example: a 3000x4000 portrait with bounds 300 and 1920 gives 3000/300 =
        /// 10. A 4000x1000 landscape gives 1000/1920 = 0, and BitmapFactory decodes values below 1
        /// at full size.
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(string fileName, int width, int height)
        {
            // First we get the dimensions of the file on disk
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(fileName, options);
            int outHeight = options.OutHeight;
            int outWidth = options.OutWidth;

            // Next we calculate the ratio that we need to resize the image by
            // in order to fit the requested dimensions.

            int inSampleSize = 1;

            if (outHeight > height || outWidth > width)
            {
                // Landscape divides the height by the height bound; portrait or square divides the
                // width by the width bound. Integer division truncates the result.
                inSampleSize = outWidth > outHeight
                              ? outHeight / height
                              : outWidth / width;
            }

            // Now we will load the image and have BitmapFactory resize it for us.
            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeFile(fileName, options);
        }

        /// <summary>
        /// Converts the EXIF orientation tag to degrees. The 90, 180 and 270 rotations map
        /// directly; mirrored values, other values and a missing tag give 0.
        /// </summary>
        private int GetRotation(string filepath) {
            ExifInterface exif = new ExifInterface(filepath);
            int orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);
            int rotationAngle = 0;

            switch (orientation)
            {
                case (int)Android.Media.Orientation.Rotate90:
                    rotationAngle = 90;
                    break;
                case(int)Android.Media.Orientation.Rotate180:
                    rotationAngle = 180;
                    break;
                case (int)Android.Media.Orientation.Rotate270:
                    rotationAngle = 270;
                    break;
                default:
                    rotationAngle = 0;
                    break;
            }
            // Releases the ExifInterface once the tag has been read.
            exif.Dispose();
            return rotationAngle;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            // The home/up arrow only finishes the activity; any result already set by Save or
            // Remove is delivered to the caller.
            if (id == Android.Resource.Id.Home)
            {
                Finish();

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void CheckRequestPermissions(Action action)
        {
            // The action runs from here only when all three permissions are already granted.
            if (CheckSelfPermission(Manifest.Permission.Camera) == Permission.Granted
                  && CheckSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted
                  && CheckSelfPermission(Manifest.Permission.WriteExternalStorage) == Permission.Granted)
            {
                action();
                return;
            }

            // Rationales are checked in the order read, write, camera. Only the first one that
            // applies is shown, its OK requests just that permission, and the action is not run.
            if (ShouldShowRequestPermissionRationale(Manifest.Permission.ReadExternalStorage))
            {
                Snackbar.Make(layout, Resource.String.ReadStorageRationale, Snackbar.LengthIndefinite)
                    .SetAction("OK", v =>
                    {
                        RequestPermissions(new[] { Manifest.Permission.ReadExternalStorage }, RequestId);
                    })
                    .Show();
                return;
            }

            if (ShouldShowRequestPermissionRationale(Manifest.Permission.WriteExternalStorage))
            {
                Snackbar.Make(layout, Resource.String.WriteStorageRationale, Snackbar.LengthIndefinite)
                    .SetAction("OK", v =>
                    {
                        RequestPermissions(new[] { Manifest.Permission.WriteExternalStorage }, RequestId);
                    })
                    .Show();
                return;
            }

            if (ShouldShowRequestPermissionRationale(Manifest.Permission.Camera))
            {
                Snackbar.Make(layout, Resource.String.CameraRationale, Snackbar.LengthIndefinite)
                    .SetAction("OK", v =>
                    {
                        RequestPermissions(new[] { Manifest.Permission.Camera }, RequestId);
                    })
                    .Show();
                return;
            }

            // No rationale is due, as on a first request, so all three are requested together.
            RequestPermissions(PermissionsReadFiles, RequestId);
        }

        private void CreateDirectoryForPictures()
        {
            // Uses a subfolder of the app's external Pictures directory; Mkdirs also creates any
            // missing parent folders.
            _dir = new Java.IO.File(GetExternalFilesDir(Android.OS.Environment.DirectoryPictures), "EduPhotoes");
            if (!_dir.Exists())
            {
                _dir.Mkdirs();
            }
        }

        private bool IsThereAnAppToTakePictures()
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            // MatchDefaultOnly limits the query to activities that accept the default category,
            // which are the ones an implicit intent can launch.
            var availableActivities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            return availableActivities != null && availableActivities.Count > 0;
        }

    }
}
