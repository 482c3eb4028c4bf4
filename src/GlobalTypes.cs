/*
 * Project-wide contracts and enums outside any namespace. They cover action creation and lifecycle
 * states, environment flags, animator helpers, coroutine running, render texture access, root
 * motion control, test results and trajectory following. Root motion is split into an XZ mode and
 * a Y mode, and each is set on its own from its own enum.
 */
using System;
using System.Collections;
using UnityEngine;

public interface ActionCreator
{
	GameAction CreateAction();
}

/// <summary>
/// Numbering starts at 1, so default(ActionState), which is 0, matches no named state.
/// </summary>
public enum ActionState
{
	Created = 1,
	Started = 2,
	Finished = 3,
	Terminated = 4,
}

/// <summary>
/// Each member is a distinct power of two, so several flags combine with bitwise OR into one value;
/// for example SkipDCP | SkipTutorial is 6.
/// </summary>
[Flags]
public enum EnvFlags
{
	UsesOfflineProxy = 1,
	SkipDCP = 2,
	SkipTutorial = 4,
	PlayStateLoaded = 8,
	HasValidServerTime = 16,
	SessionStarted = 32,
	TelbeToConnectionEstablished = 64,
	EnvRunning = 128,
	GameServicesStarted = 256,
	UseEmbededReference = 512,
	SaveProgressionInOfflineBuild = 1024,
	GameplayRunning = 2048,
	SkipDLC = 4096,
	GameStarted = 8192,
	GameAfterSoftRestart = 16384,
}

public interface IAnimatorTools
{
	Animator animator { get; }
	void SetTrigger(int parameterHash);
	void SetTrigger(int parameterHash, int value);
	void TweenLayerWeight(int layer, float target, float timeFor01);
	void EnableLookAt(Func<Vector3> LookAtTarget, float timeFor01, bool strong);
	void DisableLookAt(float timeFor01);
}

public interface ICoroutineRunner
{
	Coroutine StartCoroutine(IEnumerator coroutine);
	void StopAllCoroutines();
}

/// <summary>
/// Declared internal, so only code in the same assembly can implement or use it.
/// </summary>
internal interface IRenderTextureImpl
{
	void ApplyToMaterial(Material mat, string paramName, string paramNameST);
	void ApplyToGlobal(string paramName, string paramNameST);
	void SetAsDestination();
	RenderBuffer ColorBuffer();
	RenderBuffer DepthBuffer();
	int Width();
	int Height();
}

public interface IRootMotion
{
	RootMotionModeXZ ModeXZ { get; }
	RootMotionModeY ModeY { get; }
	Vector3 position { get; }
	Vector3 direction { get; }
	float GetDistanceToTarget();
	void SetXZModeAnimation();
	/// <summary>
	/// The overloads differ only in which of trajectory points, targeter, target direction, time,
	/// weight curve and rotation-matching distance they take, and each reports completion through
	/// the bool callback.
	/// </summary>
	void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished);
	void SetXZModeTrajectory(Vector3[] trajectoryPoints, Func<Vector3> targeter, Action<bool> onFinished);
	void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, bool projectDeltaToTrajectory, Func<Vector3> targeter, float matchRotationDistance, Vector3 targetDirection);
	void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, Vector3 targetDirection, float time);
	void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, Vector3 targetDirection, MatchTargetCurve weightCurve);
	void SetXZModeTrajectory(Action<bool> onFinished, Vector3 targetDirection, MatchTargetCurve weightCurve);
	void SetXZModeFixedPoint(Vector3 point);
	void SetXZModeFixedPoint(Vector3 point, Quaternion orientation);
	void SetYModeAnimation();
	void SetYModePhysics();
	void SetYModeTrajectory();
}

public interface ITestResult
{
	UnityTest.TestResultState ResultState { get; }
	string Message { get; }
	bool Executed { get; }
	string Name { get; }
	string FullName { get; }
	string Id { get; }
	bool IsSuccess { get; }
	double Duration { get; }
	string StackTrace { get; }
}

public interface ITrajectoryMover
{
	Vector3 MoveTo(Vector3 point, float deltaDist, out Vector3 tangent);
	Vector3 GetNearestPoint(Vector3 point);
	bool InstersectSegmentYProjection(Vector3 SegmentStartPoint, Vector3 SegmentEndPoint, ref Vector3 chosenPoint);
	bool PointLeftward(Vector3 point);
	bool PointRightward(Vector3 point);
	Vector3 Tangent(Vector3 point);
	Vector3 Start { get; }
	Vector3 End { get; }
	float Length { get; }
	/// <summary>
	/// PointAtLength and LengthAtPoint map between distance along the path and positions on it,
	/// with the tangent returned through out.
	/// </summary>
	Vector3 PointAtLength(float length, out Vector3 tangent);
	float LengthAtPoint(Vector3 Point);
	float LengthPointToPoint(Vector3 start, Vector3 end);
	bool Intersect(Plane plane, out Vector3 point);
}

public enum RootMotionModeXZ
{
	ByAnimation = 0,
	ByTrajectory = 1,
	ByFixedPoint = 2,
}

public enum RootMotionModeY
{
	ByAnimation = 0,
	ByPhysics = 1,
	ByTrajectory = 2,
}
